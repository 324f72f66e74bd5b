using System.IO;
using PdfSharp.Pdf.IO;
using QuestPDF.Fluent;

namespace Dalmefen.PdfUtils;

public class PdfEncryptionHelper : PdfComponentBase
{
    private readonly PdfAcroFieldsHelper _acroFieldsHelper;

    public PdfEncryptionHelper()
    {
        _acroFieldsHelper = new PdfAcroFieldsHelper();
    }

    /// <summary>
    /// Locks the form fields first so the encrypted copy cannot be edited through a form, then
    /// writes the result to a temp file and copies it over the original.
    /// </summary>
    public void Encrypt(string pdfFile, string password)
    {
        _acroFieldsHelper.SetFieldsReadOnly(pdfFile, true);

        var fullPath = Path.GetFullPath(pdfFile);

        using var tempFile = new TempFile(".pdf");

        DocumentOperation.LoadFile(fullPath)
            .Encrypt(new DocumentOperation.Encryption128Bit()
            {
                OwnerPassword = password,
                UserPassword = "",
                AllowPrinting = true,
                AllowContentExtraction = false,
                AllowAnnotation = false,
                AllowFillingForms = false,
                EncryptMetadata = true
            })
            .Save(tempFile.Path);

        // Saving straight to the source file would overwrite the file still being read, hence the
        // temp copy.
        File.Copy(tempFile.Path, fullPath, true);
    }

    /// <summary>
    /// Reverse of Encrypt: decrypts with the password, lifts restrictions, then unlocks the fields
    /// on the decrypted file.
    /// </summary>
    public void Decrypt(string originalPdf, string password)
    {
        var fullPath = Path.GetFullPath(originalPdf);

        using var tempFile = new TempFile(".pdf");
        
         DocumentOperation.LoadFile(fullPath, password)
             .Decrypt()
             .RemoveRestrictions()
             .Save(tempFile.Path);

        File.Copy(tempFile.Path, fullPath, true);
        // This must run after the copy, because the encrypted original cannot be opened without
        // the password.
        _acroFieldsHelper.SetFieldsReadOnly(fullPath, false);
    }

    /// <summary>
    /// An unreadable file is also reported as encrypted, so callers treat it as unusable.
    /// </summary>
    public bool IsEncrypted(string pdfFile)
    {
        try
        {
            using var pdfDocument = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import);
            // SecuritySettings.IsEncrypted tells only whether saving will encrypt; a file's own
            // /Encrypt dictionary is read into the security handler.
            return pdfDocument.SecurityHandler.Elements.ContainsKey("/Filter");
        }
        catch (System.Exception)
        {
            // Not a valid PDF file (anymore) or just one of the many ways PDFSharp can behave:
            // PdfReaderException, InvalidOperationException or a plain Exception
            return true;
        }
    }
}
