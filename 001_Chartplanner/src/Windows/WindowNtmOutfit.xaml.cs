/*
 * Code-behind for a window that edits the publications of an NtM outfit held in the NtmDataContext
 * passed to its constructor. Adding a publication, removing or deleting rows, and outfit property
 * changes made in the manage dialog all set NtmView.OutfitNeedsSync. The Closing handler reads
 * that flag to offer a synchronization. Publications move between the outfit and the main model's
 * selection by name: import copies selected working-set names in, and export looks outfit entries
 * up in the main model and adds them to the selection. SelectedOutfit falls back to the first
 * available outfit whenever it is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Chartplanner.Annotations;
using Chartplanner.DbModel;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NTM;
using Chartplanner.NTM.Repository;
using Chartplanner.Services.NtmUpdateService;

namespace Chartplanner.Windows;

public partial class WindowNtmOutfit : INotifyPropertyChanged
{
    private readonly IMainModel _mainModel;

    private NtmOutfit _selectedOutfit;

    /// <summary>
    /// Only hooks Escape to close the window; the two-argument constructor chains here and does the
    /// rest of the setup.
    /// </summary>
    public WindowNtmOutfit()
    {
        KeyDown += Window_KeyDown;
    }

    /// <summary>
    /// Starts with the sync flag cleared, so only edits made in this window trigger the prompt on
    /// closing. DataContext is set after SelectedOutfit, so the first binding pass already sees the
    /// current outfit.
    /// </summary>
    public WindowNtmOutfit(IMainModel mainModel, NtmDataContext ntmView)
        : this()
    {
        Owner = Application.Current?.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        InitializeComponent();

        _mainModel = mainModel;
        NtmView = ntmView;
        NtmView.OutfitNeedsSync = false;
        NtmView.MainModelHasWorkingSetItems = _mainModel.WorkingSetHasItems;
        SelectedOutfit = NtmView.Outfit.CurrentOutfit;

        DataContext = this;
        TextBox.Focus();
    }

    private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key != System.Windows.Input.Key.Escape)
        {
            return;
        }

        Close();
    }

    /// <summary>
    /// A null value is replaced on the next read by the first available outfit, including a null
    /// assigned after the manage dialog finds no active outfit. First throws if that list is empty.
    /// </summary>
    public NtmOutfit SelectedOutfit
    {
        get
        {
            if (_selectedOutfit == null)
            {
                SelectedOutfit = NtmView.Outfit.AvailableOutfits.First();
            }

            return _selectedOutfit;
        }

        set
        {
            _selectedOutfit = value;
            OnPropertyChanged("SelectedOutfit");
        }
    }

    public NtmDataContext NtmView { get; set; }

    /// <summary>
    /// Removes the grid's selected publication from the current outfit and marks the outfit for
    /// synchronization; nothing is removed when no row is selected.
    /// </summary>
    private void RemoveButton(object sender, System.Windows.RoutedEventArgs e)
    {
        var service = new RemovePublicationFromNtmOutfit();
        if (datagridOutfit.SelectedItem is not DbModel.Publication publication)
        {
            return;
        }

        service.Remove(SelectedOutfit, publication);
        NtmView.OutfitNeedsSync = true;
    }

    private void SetCorrected(object sender, System.Windows.RoutedEventArgs e)
    {
        if (datagridOutfit.SelectedItem is not DbModel.Publication publication)
        {
            return;
        }

        var dialog = new WindowSetChartsAsCorrected(NtmView, publication);
        dialog.ShowDialog();
    }

    /// <summary>
    /// Also reached from Enter in the text box with null event args, which this handler does not
    /// read.
    /// </summary>
    private void Click_AddPublicationToOutfit(object sender, System.Windows.RoutedEventArgs e)
    {
        if (string.IsNullOrEmpty(TextBox.Text))
        {
            IInformUser userInformer = new UserInteractionFactory().InformUser;
            var request = new InformUserRequest { Title = "Publication required", Message = "Publication cannot be empty" };
            userInformer.Inform(request);

            return;
        }

        // The input is kept before the box is cleared, so the new row can be found afterwards.
        var textBoxInput = TextBox.Text;
        var success = AddPublicationToNtmOutfit.Add(SelectedOutfit, TextBox.Text);

        if (success)
        {
            NtmView.OutfitNeedsSync = true;

            TextBox.Text = "";

            // Selects and scrolls to the first grid row whose name equals the input ignoring case,
            // so typing "abc" finds a row named "ABC".
            foreach (var item in datagridOutfit.Items)
            {
                if ((item as DbModel.Publication).PublicationName.ToUpper() == textBoxInput.ToUpper())
                {
                    datagridOutfit.SelectedItem = item;
                    datagridOutfit.ScrollIntoView(item);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies the names of selected working-set items into the outfit. A working set that contains
    /// unsupported types only produces a warning; the import still goes ahead with the selected
    /// items of supported types.
    /// </summary>
    private void ImportPublications(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        // Type names accepted for import; items of any other type are skipped.
        var supportedProductTypes = new List<string>
        {
            "PAPER",
            "NP",
            "MISC"
        };

        if (_mainModel.WorkingSet.Any(x => supportedProductTypes.Contains(x.Type.Name) == false))
        {
            IInformUser userInformer = new UserInteractionFactory().InformUser;
            var request = new InformUserRequest { Title = "Supported product types", Message = "Only BA charts and NP publications are allowed to import into the NtM outfit" };
            userInformer.Inform(request);
        }

        var selectedPublications = _mainModel.WorkingSet.Where(x => x.IsSelected).Where(x => supportedProductTypes.Contains(x.Type.Name)).Select(x => x.Name).ToList();
        AddPublicationToNtmOutfit.AddRange(SelectedOutfit, selectedPublications);

        System.Windows.Input.Mouse.OverrideCursor = null;
        // Raised after the bulk add so that bindings over the outfit's publications refresh.
        SelectedOutfit.PublicationProxyRaiseChanged();

        if (selectedPublications.Count > 0)
        {
            IInformUser userInformer = new UserInteractionFactory().InformUser;
            var request = new InformUserRequest { Title = "Import", Message = "Publications from the publication selection are imported into the NtM outfit" };
            userInformer.Inform(request);
        }
    }

    private void ExportPublications(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        // foreach publication in outfit -> find publication in MainModel by name -> add to selection
        var selectedPublications = new List<Model.Publication>();

        foreach (var publication in SelectedOutfit.Publication)
        {
            // The lookup key is the uppercased type followed directly by the name, so type "np"
            // and name "100" give "NP100". Entries the model does not know are skipped.
            var modelPublication = _mainModel.GetPublicationByTypeAndName((publication.Type.ToUpper() + publication.PublicationName));

            if (modelPublication != null)
            {
                selectedPublications.Add(modelPublication);
            }
        }

        // All found publications are added to the selection in one call.
        _mainModel.AddSelection(selectedPublications);

        System.Windows.Input.Mouse.OverrideCursor = null;

        IInformUser userInformer = new UserInteractionFactory().InformUser;
        var request = new InformUserRequest { Title = "Export", Message = "Publications are exported to the publication selection" };
        userInformer.Inform(request);
    }

    /// <summary>
    /// Clears the flag before closing so that WindowClosing does not ask again, then synchronizes;
    /// any exception is shown to the user.
    /// </summary>
    private void MenuItemSyncNtmWeeklyClick(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            NtmView.OutfitNeedsSync = false;
            Close();
            new NtmUpdateServiceFactory().NtmSynchronizationManager.Synchronize();
        }
        catch (Exception exception)
        {
            new UserInteractionFactory().Error.Show(exception);
        }
    }

    /// <summary>
    /// Prompts only when the outfit changed and the distributor setting is off. Yes synchronizes
    /// and leaves the flag as it is, and No clears it. Exceptions are shown to the user instead of
    /// propagating, and the close always goes ahead.
    /// </summary>
    private void WindowClosing(object sender, CancelEventArgs e)
    {
        try
        {
            if (NtmView.OutfitNeedsSync)
            {
                if (GlobalSettingsManager.GetSetting<bool>(s => s.DistributorChartplanner) == false)
                {
                    SelectedOutfit.PublicationProxyRaiseChanged();

                    var result = new UserInteractionFactory().AskUser.Question(
                        "Synchronization required",
                        "The outfit changed, do you want to synchronize the outfit for the weekly NtM service?");

                    if (result == DialogResultEnum.Yes)
                    {
                        new NtmUpdateServiceFactory().NtmSynchronizationManager.Synchronize();
                    }
                    else
                    {
                        NtmView.OutfitNeedsSync = false;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            new UserInteractionFactory().Error.Show(exception);
        }
    }

    private void SetChartCorrected(object sender, System.Windows.RoutedEventArgs e)
    {
        var dialog = new WindowSetChartsAsCorrected(NtmView, SelectedOutfit);
        dialog.ShowDialog();
    }

    /// <summary>
    /// Delete removes every selected row: more than ten go through one RemoveRange call, and ten or
    /// fewer are removed one at a time.
    /// </summary>
    private void ListView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key != System.Windows.Input.Key.Delete)
        {
            return;
        }

        NtmView.OutfitNeedsSync = true;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        // The selected rows are copied into an array first, so removal works from a fixed list
        // rather than from the grid's live selection.
        var items = new DbModel.Publication[((System.Windows.Controls.DataGrid)sender).SelectedItems.Count];
        ((System.Windows.Controls.DataGrid)sender).SelectedItems.CopyTo(items, 0);

        if (items.Count() > 10)
        {
            var repos = new RemovePublicationFromNtmOutfit();
            repos.RemoveRange(SelectedOutfit, items.ToList());
        }
        else
        {
            foreach (var item in items)
            {
                var repos = new RemovePublicationFromNtmOutfit();
                repos.Remove(SelectedOutfit, item);
            }
        }

        // Refreshes bindings once after all removals, then restores the cursor.
        SelectedOutfit.PublicationProxyRaiseChanged();
        System.Windows.Input.Mouse.OverrideCursor = null;
    }

    private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key != System.Windows.Input.Key.Return)
        {
            return;
        }

        Click_AddPublicationToOutfit(sender, null);
    }

    /// <summary>
    /// Subscribed only while the manage dialog is open, so any outfit property change made there
    /// marks the outfit for synchronization.
    /// </summary>
    private void OutfitPropertyManaged(object sender)
    {
        NtmView.OutfitNeedsSync = true;
    }

    /// <summary>
    /// Opens the manage dialog modally and removes the handler once ShowDialog returns. Afterwards
    /// an inactive current or selected outfit is replaced by the first active one, which is null
    /// when none is active.
    /// </summary>
    private void ManageOutfits_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var outfitContext = NtmView.Outfit;

        var dialog = new WindowManageOutfits { DataContext = outfitContext, NtmView = NtmView };

        outfitContext.OnOutfitPropertyChanged += OutfitPropertyManaged;

        dialog.ShowDialog();
        outfitContext.OnOutfitPropertyChanged -= OutfitPropertyManaged;

        // Force the combobox selectors to re-evaluate
        if (!NtmView.Outfit.CurrentOutfit.IsActive)
        {
            NtmView.Outfit.CurrentOutfit = NtmView.Outfit.AvailableOutfits.FirstOrDefault(p => p.IsActive);
        }

        if (!SelectedOutfit.IsActive)
        {
            SelectedOutfit = NtmView.Outfit.AvailableOutfits.FirstOrDefault(p => p.IsActive);
        }

        NtmView.Outfit.RaisePropertyChanged("AllOutfits");
        NtmView.Outfit.RaisePropertyChanged("AvailableOutfits");
    }

    #region I notifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
