/*
 * Sets up process-wide QuestPDF and PdfSharp settings once, the first time any derived helper is
 * constructed, using static flags that skip the setup later.
 */
using System.Threading;
using PdfSharp.Fonts;
using QuestPDF.Infrastructure;

namespace Dalmefen.PdfUtils;

public class PdfComponentBase
{
    private static bool _hasSetupQuestPdf;
    private static bool _hasSetupPdfSharp;

    public PdfComponentBase()
    {
        SetupQuestPdf();
        SetupPdfSharp();
    }

    private static void SetupQuestPdf()
    {
        if (!_hasSetupQuestPdf)
        {
            QuestPDF.Settings.License = LicenseType.Professional;
            _hasSetupQuestPdf = true;
        }
    }

    private static void SetupPdfSharp()
    {
        if (!_hasSetupPdfSharp)
        {
            try
            {
                // The flag below is set even when a SynchronizationLockException is swallowed
                // here, so setup is never tried again.
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                // Where no Windows fonts serve a family (any other OS), the font folders do.
                GlobalFontSettings.FallbackFontResolver = new FontFolderResolver();
            }
            catch (SynchronizationLockException)
            {
                // ignoreer, doe maar niks meer
            }

            _hasSetupPdfSharp = true;
        }
    }
}
