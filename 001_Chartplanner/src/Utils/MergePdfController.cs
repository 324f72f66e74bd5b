/*
 * Merges the files behind a set of graphics into one PDF at a fresh temp path with a pdf extension
 * and returns that path. MergeTracings puts the given week text into keywords, subject and title,
 * while MergeMultiPdfToOne uses the target path as title. Both pass the graphics' FullUrl values,
 * in order, to MergePdfFiles. That method copies a lone file, calls PdfMergeHelper for more,
 * throws on failure, and logs warnings.
 */
namespace Chartplanner.Utils
{
    using System;
    using System.Collections.Generic;

    
    using System.IO;
    using System.Linq;
    using Chartplanner.Storage;
    using Dalmefen.PdfUtils;
    using DbModel;

    public static class MergePdfController
    {
        public static string MergeTracings(IEnumerable<NtmCorrectionGraphic> tracingGraphics, string weekYearText)
        {
            // ChangeExtension turns the random name into a pdf path in the ChartplannerTemp
            // folder, e.g. abc.xyz becomes abc.pdf. The copy or merge below creates the file.
            var targetPdfFullFileName = Path.ChangeExtension(new TempPathFactory().TempPathController.GetTempFileName(), "pdf");

            var pdfInformation = new PdfInformation
            {
                Author = "Harbor Chart Works",
                Creator = "Harbor Chart Works",
                Keywords = "NTM " + weekYearText,
                Subject = "NTM " + weekYearText,
                Title = "NTM tracings " + weekYearText
            };


            var inputFilePaths = tracingGraphics.Select(x => x.FullUrl).ToList();
            
            MergePdfFiles(targetPdfFullFileName, inputFilePaths, pdfInformation);

            return targetPdfFullFileName;
        }

        public static string MergeMultiPdfToOne(IEnumerable<NtmCorrectionGraphic> graphics)

        {
            var targetPdfFullFileName = Path.ChangeExtension(new TempPathFactory().TempPathController.GetTempFileName(), "pdf");

            var pdfInformation = new PdfInformation
            {
                Author = "Harbor Chart Works",
                Creator = "Harbor Chart Works",
                Title = targetPdfFullFileName ?? ""
            };


            var inputFilePaths = graphics.Select(x => x.FullUrl).ToList();

            MergePdfFiles(targetPdfFullFileName, inputFilePaths, pdfInformation);

            return targetPdfFullFileName;
        }

        private static void MergePdfFiles(string outputFilePath, List<string> inputFilePaths, PdfInformation pdfInformation)
        {
            // The merge helper needs two files or more; a week with a single file prints that file.
            if (inputFilePaths.Count == 1)
            {
                // Overwrite is on. On this path the pdfInformation metadata is not applied.
                File.Copy(inputFilePaths[0], outputFilePath, true);
                return;
            }

            var result = new PdfMergeHelper().MergePdfFiles(outputFilePath, inputFilePaths, pdfInformation);

            if (!result.Success)
            {
                // The helper's exception is kept as the inner exception so its details reach the
                // caller.
                throw new InvalidOperationException("PDF merge failed: " + result.Exception.Message, result.Exception);
            }

            if (result.HasWarnings)
            {
                // The warning text is taken from result.Exception, so the helper reports warnings
                // there even when the merge succeeds.
                new Chartplanner.Manager.Logmanager.LoggingFactory().Controller.CpLogger.Log("PDF merge completed with warnings: " + Environment.NewLine + Environment.NewLine + result.Exception.Message);
            }
        }
    }
}
