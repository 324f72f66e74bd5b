/*
 * Checks the library's PDF helpers end to end: merging, text creation and extraction,
 * watermarking, encryption, form filling, page copying, link reading and layout drawing. Each test
 * builds its input files through the shared TestPdfs instance, runs one helper, and then reopens
 * the output with PdfPig or PdfSharp to check page text, metadata, images or flags. The two
 * private helpers PageTexts and PageLines turn a finished file into strings, so most assertions
 * compare plain word sequences rather than PDF structure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalmefen.PdfUtils;
using Dalmefen.PdfUtils.PdfCreation;
using Dalmefen.PdfUtils.PdfCreation.Styles;
using Dalmefen.PdfUtils.PdfCreation.Tables;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using Xunit;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace DalmefenPdfUtils.Tests;

public sealed class PdfUtilsTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for every test, so each test gets its own TestPdfs and
    /// disposes it afterwards through Dispose.
    /// </summary>
    private readonly TestPdfs _pdfs = new();

    public void Dispose() => _pdfs.Dispose();

    private static List<string> PageTexts(string pdfFile)
    {
        using var pdf = PigDocument.Open(pdfFile);
        // Joins the words of each page with single spaces, one string per page, so a page holding
        // "Bravo" or a multi-word watermark can be matched as plain text.
        return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
    }

    [Fact]
    public void MergePdfFiles_JoinsPagesInOrderAndWritesMetadata()
    {
        var destination = _pdfs.PathOf("merged.pdf");

        var result = new PdfMergeHelper().MergePdfFiles(destination,
            new List<string> { _pdfs.WithPages("a.pdf", "Alpha"), _pdfs.WithPages("b.pdf", "Bravo", "Charlie") },
            new PdfInformation { Title = "NTM tracings 12-2024", Author = "Harbor Chart Works", Subject = " " });

        Assert.True(result.Success);
        Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, PageTexts(destination));
        using var pdf = PigDocument.Open(destination);
        Assert.Equal("NTM tracings 12-2024", pdf.Information.Title);
        Assert.Equal("Harbor Chart Works", pdf.Information.Author);
    }

    [Fact]
    public void MergePdfFiles_ThrowsForFewerThanTwoOrMissingFiles()
    {
        var helper = new PdfMergeHelper();
        var alpha = _pdfs.WithPages("a.pdf", "Alpha");

        // A single input file is refused with an exception.
        Assert.Throws<InvalidOperationException>(() =>
            helper.MergePdfFiles(_pdfs.PathOf("m.pdf"), new List<string> { alpha }));
        // A nonexistent input also throws, and the message must name that file.
        var missing = Assert.Throws<InvalidOperationException>(() =>
            helper.MergePdfFiles(_pdfs.PathOf("m.pdf"), new List<string> { alpha, _pdfs.PathOf("gone.pdf") }));
        Assert.Contains("gone.pdf", missing.Message);
    }

    [Fact]
    public void CorruptFile_IsRefusedByValidatorAndReportedByMerge()
    {
        var corrupt = _pdfs.PathOf("corrupt.pdf");
        // The file starts with a PDF header but has no valid body behind it.
        File.WriteAllText(corrupt, "%PDF-1.4 this is no pdf");

        Assert.ThrowsAny<Exception>(() => new PdfValidator().Validate(corrupt));
        // This passes only if Validate does not throw, and it also writes good.pdf, which the
        // merge below opens again through PathOf.
        new PdfValidator().Validate(_pdfs.WithPages("good.pdf", "Alpha"));

        var result = new PdfMergeHelper().MergePdfFiles(_pdfs.PathOf("merged.pdf"),
            new List<string> { _pdfs.PathOf("good.pdf"), corrupt });

        // Unlike a missing file, a corrupt file does not throw; the merge reports it through
        // Success and Exception instead.
        Assert.False(result.Success);
        Assert.Contains("corrupt.pdf", result.Exception!.Message);
        // The error must name only the bad input, not the valid one next to it.
        Assert.DoesNotContain("good.pdf", result.Exception.Message);
    }

    [Fact]
    public void CreatePdfFileWithText_WritesEachLineReadableBack()
    {
        var pdfFile = _pdfs.PathOf("text.pdf");

        // The input mixes \r\n and \n line breaks, and both must split into separate lines.
        new PdfCreator().CreatePdfFileWithText(pdfFile, "Notice 1234\r\nLight altered\nBuoy moved", 11);

        var lines = new PdfTextReader().GetAllText(pdfFile).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        // The trailing empty entry shows that GetAllText ends with a newline, which
        // StringSplitOptions.None keeps.
        Assert.Equal(new[] { "Notice 1234", "Light altered", "Buoy moved", "" }, lines);
    }

    [Fact]
    public void AddWatermarkLayerWithText_PutsTextUnderEveryPage()
    {
        var pdfFile = _pdfs.WithPages("doc.pdf", "Alpha", "Bravo");

        // The watermark is written into the same file in place.
        new PdfWatermarkHelper().AddWatermarkLayerWithText(pdfFile, "Licensed copy");

        var pages = PageTexts(pdfFile);
        Assert.Equal(2, pages.Count);
        Assert.All(pages, text => Assert.Contains("Licensed copy", text));
        // The original page content must survive alongside the watermark.
        Assert.Contains("Bravo", pages[1]);
    }

    [Fact]
    public void EncryptAndDecrypt_NeedThePassword()
    {
        var pdfFile = _pdfs.WithPages("doc.pdf", "Alpha");
        var helper = new PdfEncryptionHelper();

        helper.Encrypt(pdfFile, "secret");

        Assert.True(helper.IsEncrypted(pdfFile));
        // Once encrypted, PdfSharp cannot open the file for modification without a password.
        Assert.ThrowsAny<Exception>(() => PdfReader.Open(pdfFile, PdfDocumentOpenMode.Modify).Dispose());
        Assert.ThrowsAny<Exception>(() => helper.Decrypt(pdfFile, "wrong"));

        helper.Decrypt(pdfFile, "secret");

        Assert.False(helper.IsEncrypted(pdfFile));
        // Decryption rewrites the file so its text reads back unchanged.
        Assert.Equal(new[] { "Alpha" }, PageTexts(pdfFile));
    }

    // A form with a text field "Ship" and a button "Stamp", and a one-pixel image for the stamp.
    private (string PdfFile, string Image) StampForm()
    {
        // The dictionaries refer to one another as 2 0 R to 5 0 R by their order in this list. Per
        // the PDF standard, Ff 65536 marks Stamp as a push button, and the field DA sets a
        // 10-point Helvetica font for Ship.
        var pdfFile = _pdfs.Raw("form.pdf",
            "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R 5 0 R] /DA (/Helv 0 Tf 0 g) >> >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] /Annots [4 0 R 5 0 R] >>",
            "<< /Type /Annot /Subtype /Widget /FT /Tx /T (Ship) /Rect [20 250 200 270] /P 3 0 R /DA (/Helv 10 Tf 0 g) >>",
            "<< /Type /Annot /Subtype /Widget /FT /Btn /Ff 65536 /T (Stamp) /Rect [20 20 80 80] /P 3 0 R >>");
        var image = _pdfs.PathOf("stamp.png");
        File.WriteAllBytes(image, Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
        return (pdfFile, image);
    }

    [Fact]
    public void AcroFields_AreFilledReadBackAndLocked()
    {
        var (pdfFile, image) = StampForm();
        var helper = new PdfAcroFieldsHelper();

        // Text values and image paths are passed as separate dictionaries, each keyed by field
        // name.
        helper.FillAcroFieldsWithValues(pdfFile, new Dictionary<string, string> { ["Ship"] = "Nordic Star" },
            new Dictionary<string, string> { ["Stamp"] = image });
        // Locking comes after filling, and the test then checks both the stored value and the
        // read-only flag.
        helper.SetFieldsReadOnly(pdfFile, true);

        Assert.Equal("Nordic Star", helper.GetAllAcroFieldsWithTheirValues(pdfFile)["Ship"]);
        using (var pdf = PigDocument.Open(pdfFile))
        {
            // The stamp image must be drawn onto page 1 exactly once.
            Assert.Single(pdf.GetPage(1).GetImages());
        }

        using (var document = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import))
        {
            Assert.True(document.AcroForm!.Fields["Ship"]!.ReadOnly);
        }

        // A PDF without any form yields an empty dictionary rather than an exception.
        Assert.Empty(helper.GetAllAcroFieldsWithTheirValues(_pdfs.WithPages("plain.pdf", "Alpha")));
    }

    [Fact]
    public void AcroFields_ImagesAreDrawnWithoutTextValues()
    {
        var (pdfFile, image) = StampForm();
        var helper = new PdfAcroFieldsHelper();

        // A missing image file throws, and the same form must still accept a second, valid fill
        // afterwards.
        Assert.ThrowsAny<Exception>(() => helper.FillAcroFieldsWithValues(pdfFile, null, new Dictionary<string, string> { ["Stamp"] = _pdfs.PathOf("missing.png") }));
        // Text values may be null when only images are filled.
        helper.FillAcroFieldsWithValues(pdfFile, null, new Dictionary<string, string> { ["Stamp"] = image });

        using var pdf = PigDocument.Open(pdfFile);
        Assert.Single(pdf.GetPage(1).GetImages());
    }

    [Fact]
    public void IsEncrypted_ReportsAFileThatCannotBeRead()
    {
        var notPdf = _pdfs.PathOf("text.pdf");
        File.WriteAllText(notPdf, "Notice 1234");
        var cutShort = _pdfs.WithPages("cut.pdf", "Alpha");
        // Keeping only the first 200 bytes leaves a PDF that cannot be parsed.
        File.WriteAllBytes(cutShort, File.ReadAllBytes(cutShort).Take(200).ToArray());

        Assert.True(new PdfEncryptionHelper().IsEncrypted(notPdf));
        // IsEncrypted reports true for unreadable files as well, not only for encrypted ones.
        Assert.True(new PdfEncryptionHelper().IsEncrypted(cutShort));
    }

    [Fact]
    public void AppendPages_CopiesTheInclusiveRange()
    {
        var destination = _pdfs.PathOf("range.pdf");

        // Page numbers are 1-based and both ends are included: pages 2 to 3 of Alpha, Bravo,
        // Charlie, Delta give Bravo and Charlie.
        new PdfPageAppender().AppendPagesFromSourcePdfToDestinationPdf(
            _pdfs.WithPages("doc.pdf", "Alpha", "Bravo", "Charlie", "Delta"), destination, 2, 3);

        Assert.Equal(new[] { "Bravo", "Charlie" }, PageTexts(destination));
    }

    [Fact]
    public void ExtractPageReferences_ReadsLinkTargetsOfPageOne()
    {
        // Object 3 is page 1 and objects 4, 5 and 6 are pages 2, 3 and 4. The three links target
        // objects 5, 4 and 6, which are pages 3, 2 and 4.
        var pdfFile = _pdfs.Raw("links.pdf",
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R 4 0 R 5 0 R 6 0 R] /Count 4 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] /Annots [7 0 R 8 0 R 9 0 R] >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 300] >>",
            "<< /Type /Annot /Subtype /Link /Rect [0 0 50 50] /A << /S /GoTo /D [5 0 R /Fit] >> >>",
            "<< /Type /Annot /Subtype /Link /Rect [0 60 50 110] /A << /S /GoTo /D [4 0 R /Fit] >> >>",
            "<< /Type /Annot /Subtype /Link /Rect [0 120 50 170] /A << /S /GoTo /D [6 0 R /Fit] >> >>");

        var pages = new PdfAnnotationsReader().ExtractPageReferencesFromFirstPageAnnotations(pdfFile, out var count);

        Assert.Equal(4, count);
        // The result comes back in ascending page order, not in annotation order, and count holds
        // the document's total of four pages.
        Assert.Equal(new[] { 2, 3, 4 }, pages);
    }

    [Fact]
    public void PdfDocument_DrawsTextGroupsAndTablesOnTheirPages()
    {
        var pdfFile = _pdfs.PathOf("plan.pdf");
        var document = new Dalmefen.PdfUtils.PdfCreation.PdfDocument();
        var page = document.Page();
        page.TextGroup().Item("Nordic Star", TextStyle.Heading2, Alignment.Center);
        var table = page.Table();
        // One fixed column 100 wide, followed by two relative columns that share the remaining
        // width equally.
        table.AddConstantColumn(100).AddRelativeColumn(1).AddRelativeColumn(1);
        // Because the first cell spans two rows, the next row supplies only two cells, which fill
        // the second and third columns.
        table.Row().HeaderCell("Prepared", cell => cell.RowSpan = 2).HeaderCell("Name").HeaderCell("Date");
        table.Row().Cell("Jansen").Cell("2024-03-01");
        // The value cell spans the last two columns, so this row has two cells in total.
        table.Row().HeaderCell("Total").Cell("120.5 NM", cell => cell.ColumnSpan = 2);
        // The second page is landscape and is filled from the list, one row per item under a
        // header row; for example 7 gives "7" and "70.00".
        document.Page().Orientation(PageOrientation.Landscape).Table(new AutoTable<int>(new List<int> { 7, 8 })
        {
            Columns = new List<Column<int>>
            {
                new("Id", i => i.ToString(), width: 40),
                new("Course", i => (i * 10).ToString("0.00"))
            }
        });

        document.GeneratePdf(pdfFile);

        // The lines from both pages come back in drawing order, each table row as one line.
        Assert.Equal(new[] { "Nordic Star", "Prepared Name Date", "Jansen 2024-03-01", "Total 120.5 NM",
            "Id Course", "7 70.00", "8 80.00" }, PageLines(pdfFile));
        using var pdf = PigDocument.Open(pdfFile);
        var words = pdf.GetPage(1).GetWords().ToList();
        // The row span of "Prepared" pushes the next row's first cell under "Name".
        Assert.Equal(words.Single(w => w.Text == "Name").BoundingBox.Left,
            words.Single(w => w.Text == "Jansen").BoundingBox.Left, 1);
        // A landscape page must be wider than it is tall.
        Assert.True(pdf.GetPage(2).Width > pdf.GetPage(2).Height);
    }

    private static string[] PageLines(string pdfFile)
    {
        // Unlike the split in the text test, empty lines are dropped here.
        return new PdfTextReader().GetAllText(pdfFile).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }
}
