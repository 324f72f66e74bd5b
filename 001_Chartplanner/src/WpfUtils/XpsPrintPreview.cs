/*
 * Previews a paginated document by writing it to a temporary XPS file, reopening that file
 * read-only and showing the window the caller builds from its document sequence. The write package
 * is disposed before the file is reopened, and the temp file is deleted in finally even if writing
 * or the preview throws.
 */
using Chartplanner.Storage;
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace Chartplanner.WpfUtils
{
    public static class XpsPrintPreview
    {
        public static void ShowDialog(DocumentPaginator paginator, Func<FixedDocumentSequence, Window> createPreviewWindow)
        {
            var tempFile = new TempPathFactory().TempPathController.GetTempFileName();
            try
            {
                using (var container = Package.Open(tempFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (var doc = new XpsDocument(container, System.IO.Packaging.CompressionOption.Fast))
                    {
                        var writer = XpsDocument.CreateXpsDocumentWriter(doc);
                        writer.Write(paginator);
                    }
                }
                using (var doc = new XpsDocument(tempFile, FileAccess.Read))
                {
                    // ShowDialog blocks, so the document stays open until the preview closes.
                    createPreviewWindow(doc.GetFixedDocumentSequence()).ShowDialog();
                }
            }
            finally
            {
                File.Delete(tempFile);
            }
        }
    }
}
