/*
 * Hands out random file names inside a ChartplannerTemp folder under the system temp path,
 * creating the folder on demand. It deletes a given file only when that file sits directly in that
 * folder.
 */
namespace Chartplanner.Storage
{
    using System.IO;

    internal class TempPathController : ITempPathController
    {
        public string GetTempFileName()
        {
            string tempPath = Path.Combine(GetTempPath(), CreatedByCpInTemp);

            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            // Only a name is returned; no file is created here.
            return Path.Combine(tempPath, Path.GetRandomFileName());
        }

        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public void DeleteFileIfItIsAChartplannerTempFile(string fullFileName)
        {
            string tempPath = Path.Combine(Path.GetTempPath(), CreatedByCpInTemp);
            // Plain string equality on the directory means a file in a subfolder, or a path
            // written with different case or separators, is left alone.
            if ((Path.GetDirectoryName(fullFileName) == tempPath) && (File.Exists(fullFileName)))
            {
                File.Delete(fullFileName);
            }
        }

        private static readonly string CreatedByCpInTemp = "ChartplannerTemp";
    }
}
