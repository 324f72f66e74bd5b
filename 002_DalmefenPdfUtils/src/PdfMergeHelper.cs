/*
 * Merges two or more PDF files into one with QuestPDF DocumentOperation and reports the outcome as
 * a PdfMergeResult. Input paths are checked first; each file is then checked with PdfPig and
 * merged in order, and errors are gathered into a single exception. When metadata is given, the
 * merge starts from a blank one-page QuestPDF document carrying it, and that page is cut away when
 * saving. Exceptions whose message contains "operation succeeded with warnings" count as success
 * with warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using UglyToad.PdfPig;

namespace Dalmefen.PdfUtils;

public class PdfMergeHelper : PdfComponentBase
{
    public PdfMergeResult MergePdfFiles(
        string destinationFile,
        List<string> pdfFiles,
        PdfInformation? pdfInformation = null)
    {
        // ValidateFiles runs before the try, so its exceptions reach the caller instead of
        // becoming a failure result.
        ValidateFiles(pdfFiles);

        PdfMergeResult result;
        try
        {
            using var tempMetadataFile = new TempFile(".pdf");
            using var tempMergedFile = new TempFile(".pdf");
            var documentOperation = PerformMerge(pdfFiles, pdfInformation, tempMetadataFile);
            SaveMergedDocument(documentOperation, destinationFile, pdfInformation, tempMergedFile);
            
            // Wait until the file is saved and released by the system
            WaitForFileRelease(destinationFile, 1000);

            result = PdfMergeResult.CreateSuccess();
        }
        catch (Exception ex)
        {
            result = ex.Message.Contains("operation succeeded with warnings") 
                ? PdfMergeResult.CreateSuccessWithWarnings(ex.Message, ex)
                : PdfMergeResult.CreateFailure(ex);
        }

        return result;
    }

    /// <summary>
    /// Starts from the metadata document when there is one; otherwise the first file that loads
    /// becomes the base. Every file is attempted even after a failure, and all messages are then
    /// thrown together.
    /// </summary>
    private static DocumentOperation PerformMerge(
        List<string> pdfFiles,
        PdfInformation? pdfInformation,
        TempFile tempMetadataFile)
    {
        DocumentOperation? documentOperation = null;
        if (pdfInformation != null)
        {
            documentOperation = SetMetadata(pdfInformation, tempMetadataFile);
        }

        var errorMessages = new List<string>();
        foreach (var file in pdfFiles)
        {
            MergeFile(errorMessages, ref documentOperation, file);
        }

        if (errorMessages.Count > 0)
        {
            throw new InvalidOperationException(string.Join("; " + Environment.NewLine, errorMessages));
        }

        return documentOperation!;
    }

    /// <summary>
    /// With metadata, saves to a temp file, then keeps pages 2 to the end in the destination. A
    /// warning thrown by the first save is held back until the second save is done, then rethrown
    /// so MergePdfFiles can report success with warnings.
    /// </summary>
    private static void SaveMergedDocument(DocumentOperation documentOperation,
        string destinationFile, PdfInformation? pdfInformation, TempFile tempMergedFile)
    {
        if (pdfInformation != null)
        {
            // The first page is the empty metadata page; only the pages after it are kept.
            Exception? saveWarning = null;
            try
            {
                documentOperation.Save(tempMergedFile.Path);
            }
            catch (Exception ex) when (ex.Message.Contains("operation succeeded with warnings"))
            {
                saveWarning = ex;
            }
            var secondMergeFile = DocumentOperation.LoadFile(tempMergedFile.Path);
            secondMergeFile.TakePages("2-z").Save(destinationFile);
            if (saveWarning != null)
            {
                throw saveWarning;
            }
            return;
        }

        documentOperation.Save(destinationFile);
    }

    /// <summary>
    /// Generates a blank A4 page that carries the metadata into a temp file and loads it as the
    /// start of the merge.
    /// </summary>
    private static DocumentOperation SetMetadata(PdfInformation pdfInformation, TempFile tempMetadataFile)
    {
        Document
            .Create(document =>
            {
                document.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Content().Text("");
                });
            })
            .WithMetadata(CreateDocumentMetadata(pdfInformation))
            .GeneratePdf(tempMetadataFile.Path);

        return DocumentOperation.LoadFile(tempMetadataFile.Path);
    }

    /// <summary>
    /// Only non-blank values are copied; blank or null fields keep QuestPDF's defaults.
    /// </summary>
    private static DocumentMetadata CreateDocumentMetadata(PdfInformation pdfInformation)
    {
        var metadata = new DocumentMetadata();

        if (!string.IsNullOrWhiteSpace(pdfInformation.Author))
        {
            metadata.Author = pdfInformation.Author;
        }

        if (!string.IsNullOrWhiteSpace(pdfInformation.Creator))
        {
            metadata.Creator = pdfInformation.Creator;
        }

        if (!string.IsNullOrWhiteSpace(pdfInformation.Title))
        {
            metadata.Title = pdfInformation.Title;
        }

        if (!string.IsNullOrWhiteSpace(pdfInformation.Subject))
        {
            metadata.Subject = pdfInformation.Subject;
        }

        if (!string.IsNullOrWhiteSpace(pdfInformation.Keywords))
        {
            metadata.Keywords = pdfInformation.Keywords;
        }

        return metadata;
    }

    /// <summary>
    /// documentOperation is passed by ref so the first successful file can create it; later files
    /// are appended to it.
    /// </summary>
    private static void MergeFile(List<string> errorMessages, ref DocumentOperation? documentOperation,
        string file)
    {
        try
        {
            if (!IsValidPdf(file))
            {
                throw new InvalidDataException($"PDF file '{file}' appears to be corrupted and cannot be processed.");
            }

            documentOperation = documentOperation == null
                ? DocumentOperation.LoadFile(file)
                : documentOperation.MergeFile(file);
        }
        catch (Exception ex)
        {
            var message =
                $"Failed to process PDF file '{file}'. " + 
                $"The PDF file may be corrupt or require cleaning. Error message: {ex.Message}";
            errorMessages.Add(message);
        }
    }

    /// <summary>
    /// Fewer than two paths throw at once. A missing file skips the extension check, and the
    /// extension is compared in lower case, so "a.PDF" passes.
    /// </summary>
    private static void ValidateFiles(List<string> pdfFiles)
    {
        if (pdfFiles.Count <= 1)
        {
            throw new InvalidOperationException(
                "PDF merge failed: At least two PDF files need to be selected in order to be merged together.");
        }

        var errorMessages = new List<string>();

        foreach (var file in pdfFiles)
        {
            if (!File.Exists(file))
            {
                errorMessages.Add(
                    "Unable to merge - " +
                    $"PDF file '{file}' could not be found or no longer exists.");
                continue;
            }

            if (Path.GetExtension(file)?.ToLower() != ".pdf")
            {
                errorMessages.Add($"The file '{file}' is not a valid PDF file and cannot be merged.");
            }
        }

        if (errorMessages.Count > 0)
        {
            throw new InvalidOperationException(string.Join("; " + Environment.NewLine, errorMessages));
        }
    }

    /// <summary>
    /// Counts as valid only if PdfPig opens the file and finds at least one page; any exception
    /// gives false.
    /// </summary>
    private static bool IsValidPdf(string filePath)
    {
        try
        {
            using (var document = PdfDocument.Open(filePath))
            {
                return document.NumberOfPages > 0;
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Tries to open the file with FileShare.None, sleeping between attempts. With the defaults of
    /// 1000 ms and 60 retries it waits about a minute before throwing IOException.
    /// </summary>
    private static void WaitForFileRelease(string filePath, int delay = 1000, int maxRetries = 60)
    {
        for (var i = 0; i < maxRetries; i++)
        {
            try
            {
                // Try to open the file in exclusive mode
                using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    // If we can open it, it means it's not locked
                    return;
                }
            }
            catch (IOException)
            {
                // File is still locked; wait before retrying
                Thread.Sleep(delay);
            }
        }

        throw new IOException(
            "File handles not released yet. " +
            "This might occur when lots of PDF files are selected. " +
            "The process might still complete if you wait a while.");
    }
}
