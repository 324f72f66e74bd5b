// Stand-in for the document, settings, print and find-dialog types of Telerik UI for WPF's PDF viewer.
using System;
using System.Windows;
using Telerik.Windows.Documents.Fixed.Print;
using Telerik.Windows.Documents.Fixed.UI.Dialogs;

namespace Telerik.Windows.Documents.Fixed
{
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public Uri Uri { get; }
    }

    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(PdfDocumentSource oldDocument, PdfDocumentSource newDocument)
        {
            OldDocument = oldDocument;
            NewDocument = newDocument;
        }

        public PdfDocumentSource OldDocument { get; }
        public PdfDocumentSource NewDocument { get; }
    }
}

namespace Telerik.Windows.Documents.Fixed.Print
{
    public class PrintSettings
    {
        public Thickness PageMargins { get; set; }
    }
}

namespace Telerik.Windows.Controls.FixedDocumentViewers
{
    public class FixedDocumentViewerSettings
    {
        public PrintSettings PrintSettings { get; set; } = new PrintSettings();
    }
}

namespace Telerik.Windows.Documents.Fixed.UI.Dialogs
{
    public interface IFindDialog
    {
        Window Owner { get; set; }
    }
}

namespace Telerik.Windows.Controls.FixedDocumentViewersUI.Dialogs
{
    /// <summary>
    /// The find dialog of the viewer; the stand-in has no text to search and shows an empty window.
    /// </summary>
    public class FindDialog : Window, IFindDialog
    {
    }
}

namespace Telerik.Windows.Documents.Fixed.UI.Extensibility
{
    public static class ExtensibilityManager
    {
        public static IFindDialog FindDialog { get; private set; }

        public static void RegisterFindDialog(IFindDialog findDialog)
        {
            FindDialog = findDialog;
        }
    }
}
