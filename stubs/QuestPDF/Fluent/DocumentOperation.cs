// Stand-in for QuestPDF (not served here): the document operations (load, merge, page selection,
// underlay, encryption) that Dalmefen.PdfUtils calls, done on the loaded file with PDFsharp.
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace QuestPDF.Fluent;

public class DocumentOperation
{
    private readonly PdfSharp.Pdf.PdfDocument _document;

    private DocumentOperation(PdfSharp.Pdf.PdfDocument document)
    {
        _document = document;
    }

    public static DocumentOperation LoadFile(string filePath, string? password = null)
    {
        return new DocumentOperation(password == null
            ? PdfReader.Open(filePath, PdfDocumentOpenMode.Modify)
            : PdfReader.Open(filePath, password, PdfDocumentOpenMode.Modify));
    }

    /// <summary>
    /// Appends all pages of the file after the pages already loaded.
    /// </summary>
    public DocumentOperation MergeFile(string filePath)
    {
        using var source = PdfReader.Open(filePath, PdfDocumentOpenMode.Import);
        foreach (var page in source.Pages)
        {
            _document.AddPage(page);
        }

        return this;
    }

    /// <summary>
    /// Keeps only the selected pages, e.g. "2-z" or "1-3,5" ("z" is the last page).
    /// </summary>
    public DocumentOperation TakePages(string pageSelector)
    {
        var keep = ParsePages(pageSelector, _document.PageCount);
        for (var i = _document.PageCount; i >= 1; i--)
        {
            if (!keep.Contains(i))
            {
                _document.Pages.RemoveAt(i - 1);
            }
        }

        return this;
    }

    /// <summary>
    /// Draws pages of another file beneath the content of the target pages: the n-th target page
    /// gets the n-th of SourcePages, and once those run out the RepeatSourcePages in turn. A larger
    /// source page is shrunk to fit; each is centred on its target.
    /// </summary>
    public DocumentOperation UnderlayFile(LayerConfiguration configuration)
    {
        var form = XPdfForm.FromFile(configuration.FilePath);
        var targets = ParsePages(configuration.TargetPages ?? "1-z", _document.PageCount);
        var sources = ParsePages(configuration.SourcePages ?? "1-z", form.PageCount);
        var repeat = configuration.RepeatSourcePages == null
            ? new List<int>()
            : ParsePages(configuration.RepeatSourcePages, form.PageCount);

        for (var i = 0; i < targets.Count; i++)
        {
            if (i >= sources.Count && repeat.Count == 0)
            {
                break;
            }

            form.PageNumber = i < sources.Count ? sources[i] : repeat[(i - sources.Count) % repeat.Count];
            using var gfx = XGraphics.FromPdfPage(_document.Pages[targets[i] - 1], XGraphicsPdfPageOptions.Prepend);
            var scale = Math.Min(1, Math.Min(gfx.PageSize.Width / form.PointWidth, gfx.PageSize.Height / form.PointHeight));
            var width = form.PointWidth * scale;
            var height = form.PointHeight * scale;
            gfx.DrawImage(form, (gfx.PageSize.Width - width) / 2, (gfx.PageSize.Height - height) / 2, width, height);
        }

        return this;
    }

    public DocumentOperation Encrypt(Encryption128Bit encryption)
    {
        var settings = _document.SecuritySettings;
        settings.OwnerPassword = encryption.OwnerPassword ?? "";
        settings.UserPassword = encryption.UserPassword ?? "";
        settings.PermitPrint = encryption.AllowPrinting;
        settings.PermitExtractContent = encryption.AllowContentExtraction;
        settings.PermitAnnotations = encryption.AllowAnnotation;
        settings.PermitFormsFill = encryption.AllowFillingForms;
        _document.SecurityHandler.SetEncryptionToV4UsingRC4(encryption.EncryptMetadata);
        return this;
    }

    public DocumentOperation Decrypt()
    {
        _document.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
        return this;
    }

    public DocumentOperation RemoveRestrictions()
    {
        var settings = _document.SecuritySettings;
        settings.PermitPrint = true;
        settings.PermitFullQualityPrint = true;
        settings.PermitModifyDocument = true;
        settings.PermitAssembleDocument = true;
        settings.PermitExtractContent = true;
        settings.PermitAnnotations = true;
        settings.PermitFormsFill = true;
        return this;
    }

    /// <summary>
    /// Writes the result and releases the loaded document.
    /// </summary>
    public void Save(string filePath)
    {
        _document.Save(filePath);
        _document.Dispose();
    }

    /// <summary>
    /// One-based page numbers in the order given; "z" stands for the last page.
    /// </summary>
    private static List<int> ParsePages(string selector, int pageCount)
    {
        int Number(string value)
        {
            var number = value.Trim().Equals("z", StringComparison.OrdinalIgnoreCase) ? pageCount : int.Parse(value);
            if (number < 1 || number > pageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(selector),
                    $"Page {number} of '{selector}' is not in a document of {pageCount} pages.");
            }

            return number;
        }

        var pages = new List<int>();
        foreach (var part in selector.Split(','))
        {
            var bounds = part.Split('-');
            var first = Number(bounds[0]);
            var last = bounds.Length > 1 ? Number(bounds[1]) : first;
            var step = first <= last ? 1 : -1;
            pages.AddRange(Enumerable.Range(0, Math.Abs(last - first) + 1).Select(n => first + n * step));
        }

        return pages;
    }

    public class Encryption128Bit
    {
        public string? OwnerPassword { get; set; }
        public string? UserPassword { get; set; }
        public bool AllowPrinting { get; set; }
        public bool AllowContentExtraction { get; set; }
        public bool AllowAnnotation { get; set; }
        public bool AllowFillingForms { get; set; }
        public bool EncryptMetadata { get; set; }
    }

    /// <summary>
    /// Page selectors in the form TakePages reads.
    /// </summary>
    public class LayerConfiguration
    {
        public string FilePath { get; set; } = "";
        public string? TargetPages { get; set; }
        public string? SourcePages { get; set; }
        public string? RepeatSourcePages { get; set; }
    }
}
