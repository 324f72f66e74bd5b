/*
 * Reads, fills and locks the AcroForm fields of a PDF file using PdfSharp. Reading collects each
 * field's /V value by name. Filling writes text fields first, then draws images onto the page
 * areas of the named fields, and saves over the same file. Locking sets the read-only flag on
 * every top-level field. Each method that edits the form also sets /NeedAppearances to true.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace Dalmefen.PdfUtils;

public class PdfAcroFieldsHelper : PdfComponentBase
{
    /// <summary>
    /// Returns field name to /V value for every field in the form, nested ones included. If
    /// PdfSharp throws InvalidOperationException while the form is read, the values gathered so far
    /// are dropped and an empty dictionary is returned.
    /// </summary>
    public Dictionary<string, string> GetAllAcroFieldsWithTheirValues(string pdfFilename)
    {
        var result = new Dictionary<string, string>();

        using var document = PdfReader.Open(pdfFilename, PdfDocumentOpenMode.ReadOnly);
        try
        {
            var acroFormData = document.AcroForm;
            ((PdfDictionary)acroFormData).Elements.SetBoolean("/NeedAppearances", true);

            // DescendantNames gives names of nested fields as well as top-level ones, so this
            // walks the whole field tree.
            foreach (var fieldName in acroFormData.Fields.DescendantNames)
            {
                var field = acroFormData.Fields[fieldName];
                if (field == null)
                {
                    continue;
                }

                // A field with no /V entry is still listed, with an empty string as its value.
                var value = ((PdfDictionary)field).Elements.GetString("/V") ?? string.Empty;
                result.Add(fieldName, value);
            }
        }
        catch (InvalidOperationException)
        {
            // ignore this exception - maybe there aren't any AcroFields at all in the file and this operation is not supported
            return new Dictionary<string, string>();
        }

        return result;
    }

    /// <summary>
    /// Either dictionary may be null, and that kind of filling is then skipped. Text goes in before
    /// the images are drawn, and the file is saved back to the path it was opened from.
    /// </summary>
    public void FillAcroFieldsWithValues(string pdfFile, Dictionary<string, string>? textFieldsInput,
        Dictionary<string, string>? imageFieldsInput)
    {
        using (var pdfDocument = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Modify))
        {
            var acroFormData = pdfDocument.AcroForm;
            ((PdfDictionary)acroFormData).Elements.SetBoolean("/NeedAppearances", true);

            SetStringValues(acroFormData, textFieldsInput);
            SetImageFields(acroFormData, imageFieldsInput, pdfDocument);

            pdfDocument.Save(pdfFile);
        }
    }

    /// <summary>
    /// Looks up each top-level field by name in imageFields and draws the image file at that
    /// field's rectangle. A field with /Kids gets one image per child widget; a field without kids
    /// uses its own /Rect.
    /// </summary>
    private void SetImageFields(PdfAcroForm form, Dictionary<string, string>? imageFields,
        PdfDocument pdf)
    {
        if (imageFields == null)
        {
            return;
        }

        foreach (var name in form.Fields.Names)
        {
            var field = form.Fields[name];
            if (field != null && imageFields.TryGetValue(field.Name, out var filePath))
            {
                // A kid may be stored inline or as an indirect reference, so both forms are
                // resolved to a dictionary below.
                if (((PdfDictionary)field).Elements["/Kids"] is PdfArray kids)
                {
                    // child fields are the rectangles for the image in the forms
                    foreach (var child in kids)
                    {
                        var dicChild = child as PdfReference == null
                            ? child as PdfDictionary
                            : ((PdfReference)child).Value as PdfDictionary;

                        if (dicChild != null)
                        {
                            var fieldPosition = dicChild.Elements.GetRectangle("/Rect");
                            // Zero-size widgets and widgets with no /P page reference are skipped,
                            // so they get no image.
                            if (fieldPosition != null &&
                                fieldPosition.ToString() != "[0 0 0 0]" &&
                                dicChild.Elements.TryGetValue("/P", out var pElement) &&
                                pElement is PdfReference pageReference)
                            {
                                var page = GetPageNumber(pdf, pageReference);
                                SetImage(pdf, filePath, fieldPosition, page);
                            }
                        }
                    }
                }
                else
                {
                    // A single-widget field with no /P page reference falls back to the first page
                    // (index 0).
                    var fieldPosition = ((PdfDictionary)field).Elements.GetRectangle("/Rect");
                    if (fieldPosition != null &&
                        fieldPosition.ToString() != "[0 0 0 0]")
                    {
                        if (((PdfDictionary)field).Elements.TryGetValue("/P", out var pElement) &&
                            pElement is PdfReference pageReference)
                        {
                            var page = GetPageNumber(pdf, pageReference);
                            SetImage(pdf, filePath, fieldPosition, page);
                        }
                        else
                        {
                            SetImage(pdf, filePath, fieldPosition, 0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a page object reference to its zero-based index in pdf.Pages by comparing object
    /// numbers in a linear scan. Throws InvalidOperationException if no page matches.
    /// </summary>
    private static int GetPageNumber(PdfDocument pdf, PdfReference pageReference)
    {
        int? page = null;

        for (var j = 0; j < pdf.Pages.Count; j++)
        {
            if (pdf.Pages[j].Reference.ObjectNumber == pageReference.ObjectNumber)
            {
                page = j;
                break;
            }
        }

        if (page == null)
        {
            throw new InvalidOperationException($"Page with ObjectNumber '{pageReference.ObjectNumber}' not found in PDF '{pdf.FullPath}'");
        }
        
        return page.Value;
    }

    private static void SetImage(PdfDocument pdf, string fileName, PdfRectangle fieldPosition, int page)
    {
        // Create graphics object on the page itself
        using var graphics = XGraphics.FromPdfPage(pdf.Pages[page]);

        var image = XImage.FromFile(fileName);

        // Y-axis is flipped in PdfSharp (PdfSharp uses the upper-left corner as origin of the coordinate system)
        var dY = graphics.PageSize.Height - fieldPosition.Y1 - fieldPosition.Height;
        // Example: on an 842 pt high page, a field with Y1 = 100 and Height = 50 is drawn from dY
        // = 842 - 100 - 50 = 692 down to 742.
        graphics.DrawImage(image, fieldPosition.X1, dY, fieldPosition.Width, fieldPosition.Height);
    }

    /// <summary>
    /// Sets Text on each text field whose full name is a key in textFields. Other field types and
    /// names that are not in the form are ignored.
    /// </summary>
    private void SetStringValues(PdfAcroForm form, Dictionary<string, string>? textFields)
    {
        if (textFields == null)
        {
            return;
        }

        var fieldNames = form.Fields.DescendantNames;

        foreach (var key in fieldNames)
        {
            var acroField = form.Fields[key];
            if (acroField is PdfTextField field && textFields.TryGetValue(key, out var value))
            {
                field.Text = value;
            }
        }
    }

    /// <summary>
    /// Opens with the password when one is given, sets ReadOnly on each top-level field and saves
    /// over the same file. On InvalidOperationException the method returns without saving.
    /// </summary>
    public void SetFieldsReadOnly(string pdfFile, bool readOnly, string? password = null)
    {
        try
        {
            using (var pdfDocument = string.IsNullOrEmpty(password)
                       ? PdfReader.Open(pdfFile, PdfDocumentOpenMode.Modify)
                       : PdfReader.Open(pdfFile, password, PdfDocumentOpenMode.Modify))
            {
                var acroFormData = pdfDocument.AcroForm;

                // With no form there is nothing to lock, and the file is left unsaved.
                if (acroFormData == null)
                {
                    return;
                }

                if (!((PdfDictionary)acroFormData).Elements.ContainsKey("/NeedAppearances"))
                {
                    ((PdfDictionary)acroFormData).Elements.Add("/NeedAppearances", new PdfBoolean(true));
                }
                else
                {
                    ((PdfDictionary)acroFormData).Elements["/NeedAppearances"] = new PdfBoolean(true);
                }

                foreach (string fieldName in acroFormData.Fields.Names)
                {
                    acroFormData.Fields[fieldName].ReadOnly = readOnly;
                }

                pdfDocument.Save(pdfFile);
            }
        }
        catch (InvalidOperationException)
        {
            // do nothing - no acroform formdata with fields present
        }
    }
}
