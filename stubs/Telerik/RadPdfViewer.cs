// Stand-in for the PDF viewer control of Telerik UI for WPF: holds the document source and settings, prints through the system's PDF handler, draws no pages.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Controls.FixedDocumentViewers;
using Telerik.Windows.Documents.Fixed;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : FrameworkElement
    {
        private PdfDocumentSource _documentSource;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public FixedDocumentViewerSettings Settings { get; } = new FixedDocumentViewerSettings();

        public PdfDocumentSource DocumentSource
        {
            get => _documentSource;
            set
            {
                var old = _documentSource;
                _documentSource = value;
                DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(old, value));
            }
        }

        /// <summary>
        /// Hands the document to the system's PDF handler to print.
        /// </summary>
        public void Print()
        {
            if (_documentSource == null)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(_documentSource.Uri.IsFile ? _documentSource.Uri.LocalPath : _documentSource.Uri.AbsoluteUri)
            {
                Verb = "print",
                UseShellExecute = true
            });
        }
    }
}
