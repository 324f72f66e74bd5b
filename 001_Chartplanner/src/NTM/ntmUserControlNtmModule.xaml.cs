/*
 * Code-behind for a WPF module that shows documents in one of two viewers and prints lists and
 * merged files built from the view model's correction data. WebBrowserNavigate is the single entry
 * point for display. It sends ".pdf" paths to the Telerik PDF viewer and "about:blank" to a state
 * where both panels are hidden, and it navigates the embedded WebBrowser for anything else. Once a
 * loaded HTML page has a head element, it is restyled with the current theme colours. LastUrl is
 * shared state: repeat requests for the same URL are skipped, so the print paths reset it to null
 * first to force a reload. Each print path then hooks a one-shot handler (Navigated or
 * DocumentChanged) that prints and unsubscribes itself. Instances register in static lists on
 * construction, and the NtmDataContext constructor must be used, because only it builds the UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Chartplanner.DbModel;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Resources.Themes;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;
using Chartplanner.Utils;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FixedDocumentViewers;
using Telerik.Windows.Controls.FixedDocumentViewersUI.Dialogs;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.Print;
using Telerik.Windows.Documents.Fixed.UI.Dialogs;
using Telerik.Windows.Documents.Fixed.UI.Extensibility;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using WebBrowser = System.Windows.Controls.WebBrowser;

namespace Chartplanner.NTM
{
    public partial class UserControlNtmModule : IDisposable, IThemeHandler
    {
        /// <summary>
        /// Shared by every instance of the control. New adds each constructed instance, and Exit
        /// removes it, from Dispose or the finalizer.
        /// </summary>
        public static List<UserControlNtmModule> Instances = new List<UserControlNtmModule>();
        /// <summary>
        /// Holds the MyCount of every constructed instance. Dispose leaves the entry in place; only
        /// the finalizer removes it.
        /// </summary>
        public static List<int> IndexInstances = new List<int>();
        /// <summary>
        /// Running total of constructed instances. It is never decremented, so sequence numbers are
        /// not reused after an instance goes away.
        /// </summary>
        public static int CreatedCount = 0;

        /// <summary>
        /// Sequence number of this instance, starting at 1 for the first one created.
        /// </summary>
        public int MyCount;

        // Store the private fonts collection
        private readonly PrivateFontCollection _pfc = new PrivateFontCollection();

        // Magic for loading fonts from resources
        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
        private static extern int AddFontResource([In][MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

       

        /// <summary>
        /// The pre-increment hands out 1 to the first instance and 2 to the second; the same number
        /// goes into IndexInstances.
        /// </summary>
        private void New()
        {
            MyCount = ++CreatedCount; Instances.Add(this); IndexInstances.Add(MyCount);
        }

        /// <summary>
        /// List.Remove returns false when the item is absent, so calling this from both Dispose and
        /// the finalizer is harmless.
        /// </summary>
        private void Exit()
        {
            Instances.Remove(this);
        }

        ~UserControlNtmModule()
        {
            Exit(); IndexInstances.Remove(MyCount);
        }
        /// <summary>
        /// Copies the current list selection into the view model whenever the list gains focus. The
        /// cast requires the list items to be KeyValuePair&lt;string, string&gt;. With no
        /// selection, the view model keeps its previous value.
        /// </summary>
        private void NtmSectionList_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ntmSectionList.SelectedItem != null)
            {
                ((NtmDataContext)DataContext).SelectedNtmSection = (KeyValuePair<string, string>) ntmSectionList.SelectedItem;
            }
        }

        /// <summary>
        /// Unsubscribing goes through NtmViewModel, which reads DataContext, so it must run before
        /// DataContext is set to null below. Disposing the font collection releases the font loaded
        /// by WebBrowserNavigate.
        /// </summary>
        public void Dispose()    //IDisposable
        {
            // Unsubscribe from events, ...

            NtmViewModel.CloseDetailViewEvent -= ClearWebBrowser;
            _pfc.Dispose();
            DataContext = null;
            Exit();
        }

	    /// <summary>
	    /// Registers the instance only; it does not call InitializeComponent, so named elements
	    /// stay null unless the other constructor runs.
	    /// </summary>
	    public UserControlNtmModule()
	    {	    	New();
	    }
   
        /// <summary>
        /// Chains to the parameterless constructor first, so the instance is counted and registered
        /// before the UI is built. InitializeComponent has to run before any named element
        /// (RadPdfViewer and the rest) is touched.
        /// </summary>
        public  UserControlNtmModule(NtmDataContext ntmView) : this() 
        {
            InitializeComponent();
            DataContext = ntmView;
            ntmView.CloseDetailViewEvent += ClearWebBrowser;
            // Zero page margins are applied to everything printed from the PDF viewer, including
            // the printer test page.
            RadPdfViewer.Settings.PrintSettings = new PrintSettings()
            {
                PageMargins = new Thickness(0)
            };
            // The null-conditional leaves Owner null when there is no current Application; the
            // dialog is registered for the Telerik viewers' find command.
            var findDialog = new FindDialog {Owner = Application.Current?.MainWindow};
            ExtensibilityManager.RegisterFindDialog(findDialog);
            
            ntmView.NtmProviderChanged += LoadRelevantNtmForChoosenWeek;
            // After registering for theme callbacks, UpdateTheme is called once so the overlay
            // matches the mode that is already active.
            AppThemeControlManager.Register(this);
            UpdateTheme();
        }

        public void UpdateTheme()
        {
            // Darkens the PDF viewer through an overlay: opacity 0.9 in Dark, 0.5 in Dusk and 0
            // (no effect) in any other display mode.
            DisplayModePdfViewerOverlay.Opacity = AppTheme.CurrentDisplayMode == DisplayMode.Dark ? 0.9 : AppTheme.CurrentDisplayMode == DisplayMode.Dusk ? 0.5 : 0;
        }

        /// <summary>
        /// Runs when the WebBrowser finishes loading a page. Only an MSHTML document that already
        /// has a head element gets restyled and has its panels shown. For other content the browser
        /// stays hidden, as WebBrowserNavigate left it, unless the same-week check had already made
        /// it visible.
        /// </summary>
        private void WebBrowserOnLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (sender is WebBrowser browser)
            {
                if (browser.Document is mshtml.HTMLDocument webBrowserDocument)
                {
                    if (webBrowserDocument.getElementsByTagName("head").OfType<mshtml.HTMLHeadElement>().FirstOrDefault() != null)
                    {
                        UpdateDocumentStyle(webBrowserDocument);
                        WebBrowser.Visibility = Visibility.Visible;
                        DockPanelWebBrowser.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }
        }

        private void UpdateDocumentStyle(mshtml.HTMLDocument document)
        {
            // Adds a new, empty style sheet to the loaded document; setting its cssText below
            // applies the theme rules on top of the page's own styles.
            mshtml.IHTMLStyleSheet ss = ((mshtml.DispHTMLDocument) document).createStyleSheet("", 0);
            var primaryColor = GetHexCodeFromColorResource("PrimaryColor");
            var baseContentColor = GetHexCodeFromColorResource("BaseContentColor");
            var baseContrastColor = GetHexCodeFromColorResource("BaseContrastColor");
            var primaryAccentColor = GetHexCodeFromColorResource("PrimaryAccentColor");
            var secondaryAccentColor = GetHexCodeFromColorResource("SecondaryAccentColor");
            var tertiaryAccentColor = GetHexCodeFromColorResource("TertiaryAccentColor");
            // The universal selector forces the theme background and text colour onto every
            // element. Links, hover and visited states each get a separate accent colour, and
            // rules and table borders use the contrast colour.
            ss.cssText = $"* {{ background-color: {primaryColor}; color: {baseContentColor}; }}" +
                         $"a {{ color: {secondaryAccentColor}; }} " +
                         $"a:hover {{ color: {primaryAccentColor} }} " +
                         $"a:visited {{ color: {tertiaryAccentColor} }} " +
                         $"hr {{ border: 1px solid {baseContrastColor}; }} " +
                         $"table, th, td {{ border: 1px solid {baseContrastColor}; }}";
        }

        /// <summary>
        /// WPF Color.ToString yields "#AARRGGBB"; Substring(3) drops the "#" and the two alpha
        /// digits. For example, "#FF1A2B3C" becomes "#1A2B3C". The resource must hold a Color: a
        /// missing key unboxes null and throws, and a key holding another type throws
        /// InvalidCastException.
        /// </summary>
        private static string GetHexCodeFromColorResource(string resourceKey)
        {
            string colorString = ((Color) Application.Current.Resources[resourceKey]).ToString();
            return "#" + colorString.Substring(3);
        }

        private string ChartNumberSearchTerm { get; set; }
        private string NmNumberSearchTerm { get; set; }

        /// <summary>
        /// Raised by the view model's NtmProviderChanged. The hard cast means any other EventArgs
        /// type throws InvalidCastException here.
        /// </summary>
        private void LoadRelevantNtmForChoosenWeek(object sender, EventArgs e)
        {
            var args = (NtmProviderChangedEventArgs) e;
            WebBrowserNavigate(args.Path);
        }

        /// <summary>
        /// WebBrowserNavigate handles "about:blank" by hiding both panels without navigating the
        /// browser, so the old page stays loaded but is out of view.
        /// </summary>
        private void ClearWebBrowser()
        {
            WebBrowserNavigate("about:blank");
        }

        /// <summary>
        /// Once Dispose has set DataContext to null, this returns null, and handlers that call
        /// through it will throw.
        /// </summary>
        private NtmDataContext NtmViewModel => (NtmDataContext) DataContext;

        #region MenuNTM

        private void MenuItemCumulativeClick(object sender, RoutedEventArgs e)
        {
            CumulativeDataGrid.SelectedItem = -1;
            NtmViewModel.SetNtmMode(NtmMode.Cumulative);
        }

        private void NtmMenuItemCorrection_OnClick(object sender, RoutedEventArgs e)
        {
            GridNtmAvailableWeeks.SelectedItem = null;
            NtmViewModel.SetNtmMode(NtmMode.Corrections);
        }

        private void MenuItemSearchClick(object sender, RoutedEventArgs e)
        {
            NtmViewModel.SetNtmMode(NtmMode.Search);
        }

        /// <summary>
        /// The URL most recently handled by WebBrowserNavigate. It is compared against new requests
        /// to skip repeats and to decide whether the week folder changed. Print paths set it to
        /// null so the same file is loaded again.
        /// </summary>
        private string LastUrl { get; set; }

        /// <summary>
        /// Set after the symbol font has been added, so the font file is read at most once per
        /// instance.
        /// </summary>
        private bool _browserInitialized { get; set; }
        /// <summary>
        /// Single dispatch point for everything this control displays. A URL equal to LastUrl does
        /// nothing at all, so no panel visibility changes and no navigation happens. LastUrl is
        /// updated only after the branch has run, which lets SetVisibilityIfLastUrlSameWeekAsUrl
        /// compare against the previous URL.
        /// </summary>
        private void WebBrowserNavigate(string url)
        {
            // Initialize the browser with the fonts the first time it is required
            if (!_browserInitialized)
            {
                // The font path is resolved next to the executing assembly. If the file is
                // missing, AddFontFile throws before the flag is set, and the next call tries
                // again.
                _pfc.AddFontFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources\\fonts\\nmsyms.ttf"));
                _browserInitialized = true;
            }

            if (LastUrl != url)
            {
                // ToLower makes the check case-insensitive, so "Week.PDF" also yields ".pdf" and
                // goes to the PDF viewer.
                if (Path.GetExtension(url.ToLower()) == ".pdf")
                {
                    DockPanelPdfViewer.Visibility = Visibility.Visible;
                    DockPanelWebBrowser.Visibility = Visibility.Hidden;
                    // UriKind.Absolute requires a full path or URI. A local path such as
                    // "C:\x\a.pdf" is accepted as a file URI, while a relative path throws
                    // UriFormatException.
                    RadPdfViewer.DocumentSource = new PdfDocumentSource(new Uri(url, UriKind.Absolute));
                    RadPdfViewer.Visibility = Visibility.Visible;
                }
                else
                    if (url == "about:blank")
                    {
                        DockPanelPdfViewer.Visibility = Visibility.Hidden;
                        DockPanelWebBrowser.Visibility = Visibility.Hidden;
                       
                    }
                else
                    {
                        // The browser is hidden before navigating, so the previous page is not
                        // shown while the new one loads. WebBrowserOnLoadCompleted, or the
                        // same-week check just below, makes it visible again.
                        WebBrowser.Visibility = Visibility.Hidden;
                        DockPanelPdfViewer.Visibility = Visibility.Hidden;
                        WebBrowser.Navigate(url);
                        // Runs while LastUrl still holds the previous URL, so the comparison is
                        // between the outgoing page and the incoming one.
                        SetVisibilityIfLastUrlSameWeekAsUrl(url);
                    }
                LastUrl = url;
            }
        }

        /// <summary>
        /// Shows the browser straight away when the new URL lies in the same folder under "/NTM/"
        /// as the previous one. Backslashes are normalised first, and the first path segment after
        /// "/NTM/" is compared ordinally. For example, "C:\x\NTM\W1\a.htm" followed by
        /// "C:\x\NTM\W1\b.htm" gives "W1" both times, so the browser is shown at once. The "/NTM/"
        /// split is case-sensitive: a URL without that marker has no second part, the resulting
        /// index exception is swallowed, and visibility is left to WebBrowserOnLoadCompleted.
        /// </summary>
        private void SetVisibilityIfLastUrlSameWeekAsUrl(string url)
        {
            if (string.IsNullOrEmpty(LastUrl) || string.IsNullOrEmpty(url))
            {
                return;
            }

            try
            {
                var unixUrl = LastUrl.Replace("\\", "/");
                var unixParam = url.Replace("\\", "/");

                var urlParts = unixUrl.Split(new[] { "/NTM/" }, StringSplitOptions.None);
                var fileNameParts = unixParam.Split(new[] { "/NTM/" }, StringSplitOptions.None);

                var urlLastPath = urlParts[1].Split('/')[0];
                var fileNameLastPath = fileNameParts[1].Split('/')[0];

                if (string.Equals(fileNameLastPath, urlLastPath))
                {
                    WebBrowser.Visibility = Visibility.Visible;
                    DockPanelWebBrowser.Visibility = Visibility.Visible;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Switches the mode first, then displays the in-force file only if it exists. If the file
        /// is absent, the mode still changes but the viewer keeps whatever it showed before.
        /// </summary>
        private void MenuItemTandPClick(object sender, RoutedEventArgs e)
        {
            NtmViewModel.SetNtmMode(NtmMode.TandP);
            try
            {
                if (File.Exists(NtmLocations.TandPInforceFile))
                {
                    WebBrowserNavigate(NtmLocations.TandPInforceFile);
                }
            }
            catch (Exception err)
            {
                new UserInteractionFactory().Error.Show(err);
            }
        }

        #endregion

        #region menu events


        /// <summary>
        /// Clears both grid selections and leaves the detailed view. Any exception raised by the
        /// view model is reported to the user.
        /// </summary>
        private void NtmOverviewList(object sender, RoutedEventArgs e)
        {
            try
            {
                GridNtmAvailableWeeks.SelectedItem = null;
                CumulativeDataGrid.SelectedItem = null;
                ((NtmDataContext)DataContext).NtmDetailedList = false;
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }


        /// <summary>
        /// The relative file name resolves against the process's current working directory, not the
        /// assembly folder. Process.Start opens it with the shell's default handler for .pdf files.
        /// </summary>
        private void MenuItemOpenNtmManualClick(object sender, RoutedEventArgs e)
        {
            if (File.Exists("ChartplannerManual.pdf"))
                Process.Start("ChartplannerManual.pdf");
            else
            {
                new UserInteractionFactory().Error.Show("The manual could not be opened.", "The manual could not be opened. (ChartplannerManual.pdf)", Environment.StackTrace);
            }
        }

        /// <summary>
        /// Any selection change in the cumulative grid switches the view model to the detailed
        /// list.
        /// </summary>
        private void NtmDetailListCumList(object sender, SelectionChangedEventArgs e)
        {
            NtmViewModel.NtmDetailedList = true;
        }


        private void NtmDetailList(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                NtmViewModel.NtmDetailedList = true;
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }

        /// <summary>
        /// With a week selected, shows that week's file and then switches to the detailed list.
        /// Passing null event args is fine, because NtmDetailList never reads them.
        /// </summary>
        private void NtmWeekDetailList(object sender, EventArgs e)
        {
            if (GridNtmAvailableWeeks.SelectedItem == null) return;
            WebBrowserNavigate(((NtmWeekDataContext)GridNtmAvailableWeeks.SelectedItem).WeeklyFile);
            NtmDetailList(this, null);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Detail list with updated file
            try
            {
                WebBrowserNavigate(((Hyperlink) sender).NavigateUri.AbsoluteUri.Replace("%23", "#"));
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }

        /// <summary>
        /// Forwards the correction bound to the clicked checkbox, with its current Corrected value,
        /// to the view model. Senders that are not checkboxes, or rows without an NtmCorrection,
        /// are ignored.
        /// </summary>
        private void Click_NtmCorrectionCorrected(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox) != null)
            {
                var ntmCorrection = (sender as CheckBox).DataContext as NtmCorrection;
                if (ntmCorrection != null)
                {
                    NtmViewModel.SetCorrected(ntmCorrection, ntmCorrection.Corrected);
                }
            }
        }

        #endregion

        #region menu print

        /// <summary>
        /// Prints the selected week's corrections, sorted by publication sort value and then
        /// notice. With no week selected, the cast yields null and the resulting
        /// NullReferenceException is reported by the catch. The finally block restores the cursor
        /// even after the early return for an empty list.
        /// </summary>
        private void MenuItemPrintCorrectionListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var corrections = new List<NtmCorrection>();

                var ntmWeekDataContext = (NtmWeekDataContext)GridNtmAvailableWeeks.SelectedItem;
                foreach (var ntm in ntmWeekDataContext.NtmCorrections) corrections.Add(ntm);

                if (corrections.Count == 0)
                {
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Print correction list",
                        Message = "No corrections available"
                    }, null);
                    return;
                }

                var latestNtm = new Repository.GetLatestNtmNumber().ForWeek(ntmWeekDataContext.YearWeek);
                var title = string.Format("Correction list week {0}/{1}", ntmWeekDataContext.Week, ntmWeekDataContext.Year);
                var sortedCorrections = corrections.OrderBy(p => p.Publication.SortValue).ThenBy(p => p.Notice).ToList();

                // The "Latest NtM" subtitle is added only when the repository returns a non-empty
                // number.
                var printManager = string.IsNullOrEmpty(latestNtm)
                    ? new NtMPrintManager(sortedCorrections, title)
                    : new NtMPrintManager(sortedCorrections, title, "Latest NtM " + latestNtm);
                printManager.Print();
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Prints the current outfit's publications under the outfit's name. A missing outfit
        /// surfaces as an exception that the catch reports.
        /// </summary>
        private void MenuItemPrintOutfitClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var printManager = new NtMPrintManager(
                    NtmViewModel.Outfit.CurrentOutfit.Publication.ToList(), NtmViewModel.Outfit.CurrentOutfit.Name);
                printManager.Print();
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Prints every row currently in the cumulative list grid for the selected publication. The
        /// foreach casts each item, so a non-NtmCorrection row throws. Rows are sorted by YearWeek
        /// and then Notice, and "[CANCELLED]" is appended to the title without a separating space.
        /// </summary>
        private void MenuItemPrintCumulativeListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var corrections = new List<NtmCorrection>();
                foreach (NtmCorrection ntm in CumulativeListDataGrid.Items) corrections.Add(ntm);
                var publication = (Publication)CumulativeDataGrid.SelectedItem;
                var latestNtm = new Repository.GetLatestNtmNumber().ForPublication(publication.PublicationName);

                var title = "Cumulative list for " + publication.PublicationName + (publication.Cancelled ? "[CANCELLED]" : "");
                var sortedCorrections = corrections.OrderBy(p => p.YearWeek).ThenBy(p => p.Notice).ToList();

                var printManager = string.IsNullOrEmpty(latestNtm)
                    ? new NtMPrintManager(sortedCorrections, title)
                    : new NtMPrintManager(sortedCorrections, title, "Latest NtM " + latestNtm);

                printManager.Print();
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Merges the selected week's tracing files, ordered by publication sort value, into one
        /// PDF named with the week text. The result is opened with the shell only if a file was
        /// actually produced.
        /// </summary>
        private void MenuItemPrintTracingsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var val = GridNtmAvailableWeeks.SelectedItem as NtmWeekDataContext;
                var tracingFile = MergePdfController.MergeTracings(val.TracingFiles.OrderBy(p => p.NtmCorrection.Publication.SortValue).ToList(), val.WeekYearText);
                if (File.Exists(tracingFile))
                    Process.Start(tracingFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Same flow as the tracings print, but for the week's block files and without a week name.
        /// </summary>
        private void MenuItemPrintBlocksClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var val = GridNtmAvailableWeeks.SelectedItem as NtmWeekDataContext;
                var blockFile = MergePdfController.MergeMultiPdfToOne(val.BlockFiles.OrderBy(p => p.NtmCorrection.Publication.SortValue));
                if (File.Exists(blockFile))
                    Process.Start(blockFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// One-shot handler attached by CheckPrinterSettings. It prints once the new document has
        /// loaded and then detaches, so later document changes do not trigger printing.
        /// </summary>
        private void ShowPrintDialog(object sender, DocumentChangedEventArgs e)
        {
            RadPdfViewer.Print();
            RadPdfViewer.DocumentChanged -= ShowPrintDialog;
        }

        /// <summary>
        /// The hard cast requires the week grid's ItemsSource to be a
        /// List&lt;NtmWeekDataContext&gt;; any other collection type throws and is reported.
        /// </summary>
        private void MenuItemPrintCorrectionOverviewClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var printManager = new NtMPrintManager((List<NtmWeekDataContext>)GridNtmAvailableWeeks.ItemsSource, NtmViewModel.Outfit.CurrentOutfit.Name);
                printManager.Print();
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// A chart search is printed by YearWeek and Notice and titled with the chart number text.
        /// Otherwise the results are sorted by publication sort value, YearWeek and Notice and
        /// titled with the number entered in the other search box.
        /// </summary>
        private void MenuItemPrintSearchListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                if (NtmViewModel.SearchedNmForChart)
                {
                    var printManager = new NtMPrintManager(
                        NtmViewModel.SearchNmCorrections.OrderBy(p => p.YearWeek).ThenBy(p => p.Notice).ToList(),
                        "Cumulative list for " + SearchChartNumberTextBox.Text);
                    printManager.Print();
                }
                else
                {
                    var printManager = new NtMPrintManager(
                        NtmViewModel.SearchNmCorrections.OrderBy(p => p.Publication.SortValue).ThenBy(p => p.YearWeek).ThenBy(p => p.Notice).ToList(),
                        "Correction list for " + SearchNmNumberTextBox.Text);

                    printManager.Print();
                }
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Merges the selected week's note files into one fixed XML path under the storage root,
        /// overwriting it each time, and shows it in the browser so it can be printed.
        /// </summary>
        private void MenuItemPrintNotesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                const string noteString = @"ntm\MergedNotes.xml";
                var testPath = Path.Combine(IO.StorageRootPath, noteString);
                Cursor = Cursors.Wait;
                var val = GridNtmAvailableWeeks.SelectedItem as NtmWeekDataContext;
                MergeDocumentsController.MergeNotes(val.NoteFiles, testPath);
                // The print handler must be attached before navigating, so it fires for this
                // navigation. Clearing LastUrl forces the navigation even when the merged path
                // equals the last URL, which is always the case from the second print on.
                WebBrowser.Navigated += WebBrowserNavigated;
                LastUrl = null;
                WebBrowserNavigate(testPath);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Same merge-and-open flow as the blocks print, applied to the week's depth table files.
        /// </summary>
        private void MenuItemPrintDepthTablesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var val = GridNtmAvailableWeeks.SelectedItem as NtmWeekDataContext;
                var depthFile = MergePdfController.MergeMultiPdfToOne(val.DepthTableFiles.OrderBy(p => p.NtmCorrection.Publication.SortValue));
                if (File.Exists(depthFile))
                    Process.Start(depthFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Casts the T and P grid's ItemsSource to List&lt;NtmCorrection&gt; and prints it sorted
        /// by YearWeek and then Notice.
        /// </summary>
        private void MenuItemPrintTandPOverviewClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var printManager = new NtMPrintManager(
                    ((List<NtmCorrection>)TandPListDataGrid.ItemsSource).OrderBy(p => p.YearWeek).ThenBy(p => p.Notice).ToList(), "T & P List");
                printManager.Print();
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// One-shot handler attached by the notes print paths. Passing true asks MSHTML to show its
        /// print dialog. The handler detaches even when no document is available, so ordinary
        /// navigations never trigger printing.
        /// </summary>
        private void WebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            var doc = WebBrowser.Document as mshtml.IHTMLDocument2;
            if (doc != null)
            {
                //Print the document (doc) with user interface of the WebBrowser control
                doc.execCommand("print", true, null);
            }
            WebBrowser.Navigated -= WebBrowserNavigated;
        }

        #endregion

        #region cumulative menu

        /// <summary>
        /// Collects the Note graphics marked CanNavigate from every correction of the selected
        /// publication, merges them into the shared notes file and prints it through the browser,
        /// like the weekly notes print. The query is lazy, so Any and MergeNotes each evaluate it
        /// separately.
        /// </summary>
        private void CumulativeMenuItemPrintNotesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                const string noteString = @"ntm\MergedNotes.xml";
                var testPath = Path.Combine(IO.StorageRootPath, noteString);
                var noteGraphics = ((Publication)CumulativeDataGrid.SelectedItem).NtmCorrection
                    .OrderBy(p => p.Publication.SortValue) 
                    .SelectMany(p => p.NtmCorrectionGraphic.Where(q => (q.GraphicType == GraphicType.Note) && q.CanNavigate));
                if (!noteGraphics.Any())
                {
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Print notes",
                        Message = "There are no available pages to print"
                    }, null);
                    return;
                }

                MergeDocumentsController.MergeNotes(noteGraphics,testPath);
                WebBrowser.Navigated += WebBrowserNavigated;
                LastUrl = null;
                WebBrowserNavigate(testPath);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Uses the same filter as the notes print, but for DepthTable graphics, which are merged
        /// into one PDF and opened with the shell.
        /// </summary>
        private void CumulativeMenuItemPrintDepthTablesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var depthGraphics =
                    ((Publication)CumulativeDataGrid.SelectedItem).NtmCorrection
                    .OrderBy(p => p.Publication.SortValue)
                    .SelectMany(p => p.NtmCorrectionGraphic.Where(q => (q.GraphicType == GraphicType.DepthTable) && q.CanNavigate));
                if (!depthGraphics.Any())
                {
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Print depth table",
                        Message = "There are no available pages to print"
                    }, null);
                    return;
                }

                var depthFile = MergePdfController.MergeMultiPdfToOne(depthGraphics);
                if (File.Exists(depthFile))
                    Process.Start(depthFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Identical to the depth table flow apart from the Block graphic type.
        /// </summary>
        private void CumulativeMenuItemPrintBlocksClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var blockFiles =
                    ((Publication)CumulativeDataGrid.SelectedItem).NtmCorrection
                    .OrderBy(p => p.Publication.SortValue)
                    .SelectMany(p => p.NtmCorrectionGraphic.Where(q => (q.GraphicType == GraphicType.Block) && q.CanNavigate));
                if (!blockFiles.Any())
                {
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Print blocks",
                        Message = "There are no available pages to print"
                    }, null);
                    return;
                }

                var blockFile = MergePdfController.MergeMultiPdfToOne(blockFiles);
                if (File.Exists(blockFile))
                    Process.Start(blockFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Unlike the weekly tracings print, which uses MergeTracings with a week name, this merges
        /// the Tracing graphics with the generic multi-PDF merge.
        /// </summary>
        private void CumulativeMenuItemPrintTracingsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                var tracingGraphics =
                    ((Publication)CumulativeDataGrid.SelectedItem).NtmCorrection
                    .OrderBy(p => p.Publication.SortValue)
                    .SelectMany(p => p.NtmCorrectionGraphic.Where(q => (q.GraphicType == GraphicType.Tracing) && q.CanNavigate));
                if (!tracingGraphics.Any())
                {
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Print tracings",
                        Message = "There are no available pages to print"
                    }, null);
                    return;
                }

                var tracingFile = MergePdfController.MergeMultiPdfToOne(tracingGraphics);
                if (File.Exists(tracingFile))
                    Process.Start(tracingFile);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }
        #endregion

        /// <summary>
        /// Opens MSHTML's print dialog for the current browser document.
        /// </summary>
        private void PrintWebBrowserContent(object sender, RoutedEventArgs e)
        {
            (WebBrowser.Document as mshtml.IHTMLDocument2).execCommand("Print", true, null);
        }

        /// <summary>
        /// Same print command as PrintWebBrowserContent, but failures such as a missing document
        /// are reported to the user.
        /// </summary>
        private void ButtonPrintWebbrowserClick(object sender, RoutedEventArgs e)
        {
            try
            {
                (WebBrowser.Document as mshtml.IHTMLDocument2).execCommand("Print", true, null);
            }
            catch (Exception ex)
            {
                new UserInteractionFactory().Error.Show(ex);
            }
        }

        #region Search

        /// <summary>
        /// Empty text is ignored. Return with a publication selected opens its detailed list; any
        /// other key selects and scrolls to the first publication, in grid order, whose name starts
        /// with the typed text. StartsWith is case- and culture-sensitive: typing "12" selects the
        /// first name starting with "12", and no match leaves the selection unchanged.
        /// </summary>
        private void CumulativeListSearchKeyUp(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text)) return;
            if (e != null && e.Key == Key.Return && CumulativeDataGrid.SelectedItem != null)
            {
                NtmDetailListCumList(CumulativeDataGrid, null);
            }
            else
            {
                foreach (Publication p in CumulativeDataGrid.Items)
                {
                    if (p.PublicationName.StartsWith(((TextBox)sender).Text))
                    {
                        CumulativeDataGrid.SelectedItem = p;
                        CumulativeDataGrid.ScrollIntoView(p);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same prefix search as the cumulative grid, matched on each correction's publication
        /// name. The Return key has no special handling here.
        /// </summary>
        private void CorrectionListSearchKeyUp(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text)) return;

            foreach (NtmCorrection nc in dataGridNtmCorrections.Items)
            {
                if (nc.Publication.PublicationName.StartsWith(((TextBox)sender).Text))
                {
                    dataGridNtmCorrections.SelectedItem = nc;
                    dataGridNtmCorrections.ScrollIntoView(nc);
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads a test PDF from the assembly folder and prints it as soon as the viewer has it.
        /// ShowPrintDialog is attached first, and LastUrl is cleared so that reloading the same
        /// file still sets DocumentSource and raises DocumentChanged. If the file is missing,
        /// nothing happens.
        /// </summary>
        private void CheckPrinterSettings(object sender, RoutedEventArgs e)
        {
            var file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\dntmtestpage.pdf";
            if (File.Exists(file))
            {
                RadPdfViewer.DocumentChanged += ShowPrintDialog;
                LastUrl = null;
                WebBrowserNavigate(file);
            }
        }

        private void ShowDisclaimer(object sender, RoutedEventArgs e)
        {
            NtmViewModel.ShowUkhoDisclaimer(true);
        }

        /// <summary>
        /// Opens the outfit drop-down from a separate button.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            OutfitDropdownBox.IsDropDownOpen = true;
        }
    }
}
