namespace Chartplanner.Utils
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using DbModel;

    /// <summary>
    /// Merges the XML note files of corrections into one XML document that the NtM stylesheet for
    /// cautionary notes renders (and the web browser prints).
    /// </summary>
    public static class MergeDocumentsController
    {
        private const string NoteStylesheet = "stylesheets/cautionary_note.xsl";

        public static void MergeNotes(IEnumerable<NtmCorrectionGraphic> noteGraphics, string xmlPath)
        {
            var merged = new XmlDocument();
            merged.AppendChild(merged.CreateXmlDeclaration("1.0", "utf-8", null));
            // The stylesheet is found relative to the merged file, which lies in the NtM folder.
            merged.AppendChild(merged.CreateProcessingInstruction("xml-stylesheet", $"type=\"text/xsl\" href=\"{NoteStylesheet}\""));
            var root = merged.AppendChild(merged.CreateElement("notes"));

            foreach (var graphic in noteGraphics)
            {
                // A note whose file is not there is left out.
                if (!graphic.CanNavigate)
                {
                    continue;
                }
                var note = new XmlDocument();
                note.Load(graphic.FullUrl);
                root.AppendChild(merged.ImportNode(note.DocumentElement, true));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(xmlPath));
            merged.Save(xmlPath);
        }
    }
}
