// Stand-in for the ManageENC SENC folder manager: makes and recognises SENC folders; permit and chart installs need a valid DFS licence, which the stand-in never has.
using System;
using System.IO;

namespace ManageENC
{
    public delegate void MessageHandler(string info);

    public delegate void ProgressHandler(int progress, int overall, string description);

    public delegate void FinishedHandler();

    public class Manager
    {
        /// <summary>
        /// The file that marks a folder as a SENC folder.
        /// </summary>
        private const string MarkerFileName = "senc.info";

        public event MessageHandler Message;
        public event ProgressHandler Progress;
        public event FinishedHandler Finished;

        public string SencFolder { get; set; }

        public bool IsValidSencFolder(string folder) =>
            Directory.Exists(folder) && File.Exists(Path.Combine(folder, MarkerFileName));

        public void CreateSencFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, MarkerFileName), "SENC created " + DateTime.UtcNow.ToString("o"));
        }

        /// <summary>
        /// Installs the permits of a permit file into <see cref="SencFolder"/>; refused without a
        /// valid DFS licence, reported through <see cref="Message"/>.
        /// </summary>
        public void InstallPermit(string permitFile)
        {
            Refuse("permit", permitFile);
        }

        /// <summary>
        /// Installs the charts of an exchange set (transmittal) into <see cref="SencFolder"/>;
        /// refused without a valid DFS licence, reported through <see cref="Message"/>.
        /// </summary>
        public void InstallTransmittal(string transmittalPath)
        {
            Refuse("charts", transmittalPath);
        }

        private void Refuse(string what, string path)
        {
            if (!IsValidSencFolder(SencFolder))
            {
                throw new InvalidOperationException($"'{SencFolder}' is not a SENC folder.");
            }

            Progress?.Invoke(0, 0, $"Installing {what} from {path}");
            Message?.Invoke($"There was a problem installing the {what} from '{path}': no valid DFS licence.");
            Finished?.Invoke();
        }
    }
}
