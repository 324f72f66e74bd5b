/*
 * Provides a reusable search dialog that filters a caller-supplied list of publications, and
 * optionally ports from the data manager, as the user types. Each text change rebuilds the list of
 * Match rows and replaces Matches, which the view binds to through the window's own data context.
 * A double-click stores the chosen row's underlying object in SelectedItem and closes the window.
 * An ordinary close only hides it unless Close(true) was called, so one instance keeps its state
 * between uses. SearchablePublicationSet, SearchPorts and IsFind are read on every text change, so
 * they should be set before the user types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Chartplanner.Annotations;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.WpfUtils;

namespace Chartplanner.Windows;

public partial class SearchWindow : INotifyPropertyChanged
{
    /// <summary>
    /// When false, OnClosing cancels the close and hides the window instead; only Close(true) sets
    /// it so that the window really closes.
    /// </summary>
    private bool _forceClose;

    /// <summary>
    /// Passed on to every Match built by filtering, which uses it to change the selection when a
    /// row's toggle command runs.
    /// </summary>
    public IMainModel IMainModel;

    public SearchWindow()
    {
        Owner = Application.Current?.MainWindow;
        // The window itself is the binding source, so bindings resolve to Matches and
        // IsEbookSearch on this class.
        DataContext = this;

        InitializeComponent();
        TextBox.Focus();

        // Each keystroke in the search box reruns the filter.
        TextBox.TextChanged += TextBox_TextChanged;
        KeyDown += Window_KeyDown;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
        }
    }

    /// <summary>
    /// Puts keyboard focus back in the search box whenever the window is activated again, for
    /// example after being hidden and shown.
    /// </summary>
    private void Window_Activated(object sender, EventArgs e)
    {
        TextBox.Focus();
    }

    /// <summary>
    /// Sets the force flag first, so that OnClosing lets this close through instead of hiding the
    /// window.
    /// </summary>
    public void Close(bool force)
    {
        _forceClose = force;
        Close();
    }

    /// <summary>
    /// Turns every ordinary close, including Escape and a double-click pick, into a hide so that
    /// the same instance can be shown again with its results intact.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        if (_forceClose == false)
        {
            e.Cancel = true;
            Hide();
        }
    }

    public List<Publication> SearchablePublicationSet { get; set; }

    public object SelectedItem { get; private set; }

    public bool SearchPorts { get; set; }

    private bool _isEbookSearch;

    /// <summary>
    /// Shows or collapses the Edition column on every assignment, even when the value is unchanged,
    /// and raises the change notification only when the stored value actually changes.
    /// </summary>
    public bool IsEbookSearch
    {
        get => _isEbookSearch;

        set
        {
            EditionColumn.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

            if (_isEbookSearch == value)
            {
                return;
            }

            _isEbookSearch = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEbookSearch"));
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        FilterSearchableSet();
    }

    /// <summary>
    /// Rebuilds Matches from scratch. With a trimmed query of two or more characters, the rows are
    /// ports (when SearchPorts is set) whose name or region contains the text, plus publications
    /// whose name, description or any part description contains it, all compared
    /// case-insensitively. With a shorter query, every publication is listed unless IsFind is true,
    /// in which case the result is empty. For example, " a " trims to "a", which is too short to
    /// filter.
    /// </summary>
    public void FilterSearchableSet()
    {
        var searchText = TextBox.Text.Trim();

        var matchList = new List<Match>();

        if (searchText.Length > 1)
        {
            if (SearchPorts)
            {
                // Port names and regions are shown in title case. Rang is the name length minus
                // the query length, so "Hamburg" searched with "ham" gives 7 - 3 = 4.
                matchList.AddRange((new DataManagerFactory().DataManager.GetPorts()
                                                            .Where(port => port.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 || port.Region.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)).Select(port =>
                                                                                                                                                                                                                                               new MatchPort
                                                                                                                                                                                                                                               {
                                                                                                                                                                                                                                                   TypeText    = "Port",
                                                                                                                                                                                                                                                   SortId      = port.Name,
                                                                                                                                                                                                                                                   Rang        = port.Name.Length - searchText.Length,
                                                                                                                                                                                                                                                   Type        = MatchType.Port,
                                                                                                                                                                                                                                                   ID          = ToTitleCaseWords(port.Name),
                                                                                                                                                                                                                                                   Description = ToTitleCaseWords(port.Region),
                                                                                                                                                                                                                                                   Object      = port,
                                                                                                                                                                                                                                                   MainModel   = IMainModel
                                                                                                                                                                                                                                               }));
            }

            // A publication with parts also matches when any one part's description contains the
            // text, even if its own name and description do not.
            matchList.AddRange(from publication in SearchablePublicationSet
                               where publication.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0
                                     || publication.Description.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0
                                     || (publication.HasParts && publication.Parts.Any(part => part.Description.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0))
                               select new MatchPublication
                               {
                                   TypeText    = publication.TypeName,
                                   SortId      = publication.SortId,
                                   Rang        = publication.Description.Length - searchText.Length,
                                   Type        = MatchType.Publication,
                                   ID          = publication.Name,
                                   Description = publication.Description,
                                   Edition     = publication.Edition,
                                   Object      = publication,
                                   IsSelected  = publication.IsSelected,
                                   MainModel   = IMainModel
                               });
        }
        else if (IsFind == false)
        {
            // Without a usable query the whole publication set is listed, so the window also works
            // as a browser when IsFind is false.
            matchList.AddRange(from publication in SearchablePublicationSet
                               select new MatchPublication
                               {
                                   TypeText    = publication.TypeName,
                                   SortId      = publication.SortId,
                                   Type        = MatchType.Publication,
                                   ID          = publication.Name,
                                   Description = publication.Description,
                                   Edition     = publication.Edition,
                                   Object      = publication,
                                   IsSelected  = publication.IsSelected,
                                   MainModel   = IMainModel
                               });
        }

        // The sort key follows the second column's header text; a header other than these four
        // strings leaves Matches as it was.
        switch (ListView.Columns[1].Header as string)
        {
            case "Name":
            {
                // Name ordering uses SortId rather than the displayed ID, so ports sort by their
                // raw name and publications by their own sort key.
                Matches = new ObservableCollection<Match>(matchList.OrderBy(p => p.SortId));
                break;
            }

            case "Type":
            {
                Matches = new ObservableCollection<Match>(matchList.OrderBy(p => p.TypeText));
                break;
            }

            case "Description":
            {
                Matches = new ObservableCollection<Match>(matchList.OrderBy(p => p.Description));
                break;
            }

            case "Edition":
            {
                Matches = new ObservableCollection<Match>(matchList.OrderBy(p => p.Edition));
                break;
            }
        }
    }

    private ObservableCollection<Match> _matches;

    /// <summary>
    /// Created on first read so bindings never see null. Replacing it raises Matches, so the view
    /// rebinds to the new collection rather than tracking item-by-item changes.
    /// </summary>
    public ObservableCollection<Match> Matches
    {
        get => _matches ?? (_matches = new ObservableCollection<Match>());

        set
        {
            _matches = value;
            OnPropertyChanged("Matches");
        }
    }

    /// <summary>
    /// When true, a query shorter than two characters yields no rows instead of the whole
    /// publication set.
    /// </summary>
    public bool IsFind { get; set; }

    /// <summary>
    /// Only double-clicks on a FrameworkElement with a row selected count; the row's underlying
    /// port or publication becomes SelectedItem before the window hides.
    /// </summary>
    private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not FrameworkElement)
        {
            return;
        }

        var selected = (Match)ListView.SelectedItem;

        if (selected == null)
        {
            return;
        }

        SelectedItem = selected.Object;

        Close();
    }

    /// <summary>
    /// Lowercases the text, then capitalises the first letter of each space-separated word. Empty
    /// words are dropped and a space is appended after each word, so "NEW  YORK" becomes "New York
    /// " with a trailing space.
    /// </summary>
    private string ToTitleCaseWords(string text)
    {
        text = text.ToLower();
        text = text[0].ToString().ToUpper()+text.Substring(1, text.Length-1);
        var words = text.Split(' ');
        text = "";

        foreach (var word in words)
        {
            if (word.Length > 0)
            {
                text += word[0].ToString().ToUpper()+word.Substring(1, word.Length-1) + " ";
            }
        }

        return text;
    }

    #region NotifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}

#region Match

/// <summary>
/// One row in the search results. It pairs the display fields with the matched Object and the main
/// model, so the row can change the publication selection itself.
/// </summary>
public abstract class Match : ObservableBase
{
    /// <summary>
    /// Nullable, so a row can show an undetermined state; the toggle command's negation leaves null
    /// as null.
    /// </summary>
    private bool? _isSelected;

    /// <summary>
    /// Resolves the row's publication from Object: MatchPublication casts it, and MatchPort gives
    /// null.
    /// </summary>
    public abstract Publication Publication { get; }

    public int Rang { get; set; }

    public MatchType Type { get; set; }

    public string TypeText { get; set; }

    public string ID { get; set; }

    public string SortId { get; set; }

    public string Description { get; set; }

    public string Edition { get; set; }

    public object Object { get; set; }

    /// <summary>
    /// Raises IsSelected only when the value actually changes.
    /// </summary>
    public bool? IsSelected
    {
        get => _isSelected;

        set
        {
            if (_isSelected == value)
            {
                return;
            }

            _isSelected = value;
            RaisePropertyChanged("IsSelected");
        }
    }

    /// <summary>
    /// A new command is built on every read. An unselected publication is added to the selection, a
    /// selected one without a Permit is removed, and a selected one with a Permit is toggled
    /// through the model. The row's own IsSelected is then flipped to match, without reading the
    /// publication back.
    /// </summary>
    public ICommand CommandToggleSelect => new RelayCommand(_ =>
    {
        if (!Publication.IsSelected)
        {
            MainModel.AddSelection(new[] { Publication });
        }
        else if (Publication.Permit == null && Publication.IsSelected)
        {
            MainModel.RemovePublications(new[] { Publication });
        }
        else
        {
            MainModel.ToggleIsSelected(new[] { Publication });
        }

        IsSelected = !IsSelected;
    });

    public IMainModel MainModel { get; set; }
}

/// <summary>
/// Result row for a publication; Object holds the Publication itself.
/// </summary>
public class MatchPublication : Match
{
    public override Publication Publication => (Publication)Object;
}

/// <summary>
/// Result row for a port, which carries no publication, so Publication is null.
/// </summary>
public class MatchPort : Match
{
    public override Publication Publication
    {
        get { return null; }
    }
}

#endregion
