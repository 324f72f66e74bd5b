/*
 * Code-behind for the application's main WPF window. It builds the main model and its tab view
 * models, connects the map control, tab control and working-folio grid to them, and turns menu
 * clicks, commands, keystrokes and drag-drop into calls on the model, the import manager and the
 * map. The constructor has a required order: the model and DataContext come first, then
 * InitializeComponent, then the subscriptions to named elements. The NTM tab is filled later by
 * InitializeNtmTab, which moves its UI work onto the dispatcher. The floating LayersGrid menu is
 * driven by mouse, click and stylus handlers that share one DispatcherTimer; each handler sets the
 * timer's interval, and its tick fades the grid out. Dispose unhooks the handlers, then disposes
 * the import manager, the map control, the NTM module and the model, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Helper.Utils;
using Chartplanner.Helper.Utils.Web;
using Chartplanner.Manager;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.FileManager.RouteFileManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.TextFileManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Mapping;
using Chartplanner.Mapping.Debugging;
using Chartplanner.Mapping.Functions;
using Chartplanner.Model;
using Chartplanner.NTM;
using Chartplanner.Storage;
using Chartplanner.Storage.Locations;
using Chartplanner.UserControls.PassagePlanningTab;
using Chartplanner.UserControls.StartTab;
using Chartplanner.Utils.IO;
using Chartplanner.Windows;
using Chartplanner.WpfConverters;
using Chartplanner.WpfUtils;
namespace Chartplanner
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : WindowBase, IDisposable
  {
    /// <summary>
    /// Single timer shared by every layer-menu handler; its Tick runs CloseLayersGrid. Handlers
    /// change the interval before starting it: 500 ms after a mouse hover, 2 s after a stylus tap
    /// or hold that opens the grid, and 250 ms after a hold that unchecks the item.
    /// </summary>
    private readonly DispatcherTimer _closingTimer = new DispatcherTimer();
    /// <summary>
    /// Built in the constructor from the same model as the window. InitializeNtmTab subscribes to
    /// its show and hide T&amp;P events, and Dispose unsubscribes, disposes and clears it.
    /// </summary>
    public NtmDataContext NtmViewModel { get; set; }
    /// <summary>
    /// The browser window opened by the most recent non-KML plugin link. Each such click replaces
    /// the reference, and OnClosed closes only the window held here.
    /// </summary>
    private BrowserWindow _browserWindow;
    /// <summary>
    /// Backing field for the lazily created SearchWindow property. It stays null until a search or
    /// find is first run.
    /// </summary>
    private SearchWindow _searchWindow;
    public string[] Args;


    /// <summary>
    /// Created in the constructor and bound to the model, MappingControl and WorkingFolioGrid. The
    /// open command, the open button and window drops all pass their paths to its OpenFile. Dispose
    /// disposes it and sets it to null.
    /// </summary>
    internal ImportFileManager ImportFileManager {
      get;
      private set;
    }

    /// <summary>
    /// Static handle to a window instance. The constructor sets it to the newest MainWindow before
    /// InitializeComponent, so it already points at this window while the XAML elements are being
    /// created.
    /// </summary>
    public static MainWindow MainWindowRef
    {
      get;
      set;
    }

    /// <summary>
    /// The first block runs inside a VisualActionsSuspender scope that ends before the tab view
    /// models are assigned. The model must be the DataContext before InitializeComponent so XAML
    /// bindings resolve against it. Named elements such as MappingControl and TabControlMain exist
    /// only after InitializeComponent, so every subscription to them comes later.
    /// </summary>
    public MainWindow()
    {
      IMainModel mainModel;
      using (new VisualActionsSuspender())
      {
        new LoggingFactory().Controller.CpLogger.Log("CP-853 MainWindow ctor");

        mainModel = new MainModelFactory().MainModel;
        // The instance is registered with BaseFactory before any view model or manager is built
        // from it, so all of them share this one model.
        BaseFactory.RegisterInstance(mainModel);
        var ntmDataContext = new NtmDataContext(mainModel);

        MainWindowRef = this;

        // The private MainModel property casts DataContext back to IMainModel, so every command
        // handler below works on whatever object is assigned here.
        DataContext = mainModel;
        NtmViewModel = ntmDataContext;

        new LoggingFactory().Controller.CpLogger.Log("CP-853 InitializeComponent");
        InitializeComponent();
        new LoggingFactory().Controller.CpLogger.Log("CP-853 InitializeComponent done");

        // MappingControl property changes are filtered in MappingControl_PropertyChanged; only a
        // change of IsRouteSelectionMode reaches SetRouteMode.
        MappingControl.PropertyChanged += MappingControl_PropertyChanged;

        // This handler refreshes the publication hit list on every tab change. InitializeNtmTab
        // later adds a second, separate SelectionChanged handler for the NTM tab.
        TabControlMain.SelectionChanged += TabControlMainSelectionChanged;
        new LoggingFactory().Controller.CpLogger.Log("CP-853 ImportFileManager");

        // The manager needs MappingControl and WorkingFolioGrid, which exist only after
        // InitializeComponent has run above.
        ImportFileManager = new ImportFileManager(mainModel, MappingControl, WorkingFolioGrid);

        new LoggingFactory().Controller.CpLogger.Log("CP-853 DistributorChartplanner");
        // The import panel is shown only when the DistributorChartplanner global setting is true.
        // The setting is read once here, so a later change takes effect only for a new window.
        ImportStackPanel.Visibility = GlobalSettingsManager.GetSetting<bool>(s => s.DistributorChartplanner) ? Visibility.Visible : Visibility.Collapsed;

        // The closing timer is wired once here with a 500 ms default. The layer-menu handlers only
        // restart it and adjust its interval.
        _closingTimer.Tick += CloseLayersGrid;
        _closingTimer.Interval = TimeSpan.FromMilliseconds(500);

        new LoggingFactory().Controller.CpLogger.Log("CP-853 Plugins");
        // Plugin menu items come from plugins.xml. GetPlugins returns an empty list when that file
        // is absent, and then no items are added.
        foreach (var item in GetPlugins())
        {
          ToolMenu.Items.Add(item);
        }

        // Each shopping-cart element gets a badge adorner offset 8 px to the left, starting in the
        // Bad state. MainModel_OnWorkingSetUpdated later looks these badges up again through the
        // adorner layer.
        var adornerController = new AdornerController();
        adornerController.Create(AdornerTypeEnum.Badge, Shoppingcart, HealthStatus.Bad, new Point(-8, 0));
        adornerController.Create(AdornerTypeEnum.Badge, ShoppingCartPublicationTab, HealthStatus.Bad, new Point(-8, 0));

        // Every working-set change re-evaluates both cart badges through
        // MainModel_OnWorkingSetUpdated.
        mainModel.OnWorkingSetUpdated += MainModel_OnWorkingSetUpdated;

        new LoggingFactory().Controller.CpLogger.Log("CP-853 UnSuspendVisualActions");
      }


      new LoggingFactory().Controller.CpLogger.Log("CP-853 UserControlStartTab DataContext");
      // Both tab view models are created after the suspender scope ends, and both share the one
      // model instance built above.
      UserControlStartTab.DataContext = new UserControlStartTabViewModel(mainModel);
      UserControlPassagePlanningTab.DataContext = new PassagePlanningTabViewModel(mainModel);

      new LoggingFactory().Controller.CpLogger.Log("CP-853 MainWindow ctor done");
      // Window resizes are forwarded straight to the model's size-changed handler.
      SizeChanged += mainModel.OnMainWindowSizeChanged;
    }

    /// <summary>
    /// A cast of DataContext, not a stored field. It throws InvalidCastException if DataContext
    /// holds another type, and returns null once Dispose has cleared DataContext.
    /// </summary>
    private IMainModel MainModel
    {
      get { return (IMainModel)DataContext; }
    }

    private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
    {
      // Row headers are 1-based: the row at index 0 shows "1" and the row at index 9 shows "10".
      e.Row.Header = (e.Row.GetIndex() + 1).ToString();
    }

    /// <summary>
    /// The sender is cast to the concrete Chartplanner.Model.MainModel class, not to the interface.
    /// Each badge is switched on when at least one working-set publication has IsSelected, and off
    /// otherwise. Each badge is taken to be the first adorner on its element, which is the badge
    /// created in the constructor; the null-conditional calls skip the update when FirstOrDefault
    /// finds nothing.
    /// </summary>
    private void MainModel_OnWorkingSetUpdated(object sender, EventArgs e)
    {
      if (((Chartplanner.Model.MainModel)sender).WorkingSet.Any(p => p.IsSelected))
      {
        var shoppingcartBadge =
          (BadgeAdorner)AdornerLayer.GetAdornerLayer(Shoppingcart)
            .GetAdorners(Shoppingcart)
            .FirstOrDefault();

        shoppingcartBadge?.Update(Shoppingcart, true);

        var shoppingcartPublicationTabBadge =
          (BadgeAdorner)AdornerLayer.GetAdornerLayer(ShoppingCartPublicationTab)
            .GetAdorners(ShoppingCartPublicationTab)
            .FirstOrDefault();

        shoppingcartPublicationTabBadge?.Update(ShoppingCartPublicationTab, true);
      }
      else
      {
        var shoppingcartBadge =
          (BadgeAdorner)AdornerLayer.GetAdornerLayer(Shoppingcart)
            .GetAdorners(Shoppingcart)
            .FirstOrDefault();

        shoppingcartBadge?.Update(Shoppingcart, false);

        var shoppingcartPublicationTabBadge =
          (BadgeAdorner) AdornerLayer.GetAdornerLayer(ShoppingCartPublicationTab)
            .GetAdorners(ShoppingCartPublicationTab)
            .FirstOrDefault();

        shoppingcartPublicationTabBadge?.Update(ShoppingCartPublicationTab, false);
      }
    }

    /// <summary>
    /// The hit-list refresh runs inside a UserActionScope. The sender and event args are passed
    /// straight through to MappingControl.
    /// </summary>
    private void TabControlMainSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      using (new UserActionScope())
      {
        MappingControl.ReUpdatePublicationHitList(sender, e);
      }
    }

    /// <summary>
    /// Handlers are removed first, so no event reaches an object after it has been disposed.
    /// ImportFileManager is disposed before the MappingControl it was built with. NtmTab.Content is
    /// cast to the module that InitializeNtmTab placed there. The model is disposed last; after
    /// DataContext is cleared, the MainModel property returns null.
    /// </summary>
    public void Dispose()
    {
      MappingControl.PropertyChanged -= MappingControl_PropertyChanged;
      // Removes the handler that the constructor subscribed.
      TabControlMain.SelectionChanged -= TabControlMainSelectionChanged;

      _closingTimer.Stop();
      _closingTimer.Tick -= CloseLayersGrid;

      ImportFileManager.Dispose();
      ImportFileManager = null;

      // NTM
      NtmViewModel.ShowTpKmlEvent -= ShowTpKml;
      NtmViewModel.HideTpKmlEvent -= HideTpKml;

      MappingControl.Dispose();
      MappingControl = null;

      ((UserControlNtmModule)NtmTab.Content).Dispose();
      NtmTab.Content = null;
      NtmTab.DataContext = null;
      NtmViewModel.Dispose();
      NtmViewModel = null;

      MainModel.Dispose();
      DataContext = null;
    }

    /// <summary>
    /// The signature matches a BackgroundWorker DoWork handler. NtmViewModel.Initialize runs on the
    /// calling thread, while creating the control and touching TabControlMain must happen on the UI
    /// thread, so that part goes through Dispatcher.Invoke, which waits until it finishes. The show
    /// and hide events are subscribed before Initialize, so any raised during initialisation
    /// already reach ShowTpKml and HideTpKml. NtmLoaded is set to true only after the tab content
    /// and its selection handler are in place.
    /// </summary>
    public void InitializeNtmTab(object sender, DoWorkEventArgs doWorkEventArgs)
    {
      new LoggingFactory().Controller.CpLogger.Log("CP-853 InitializeNtmTab");
      NtmViewModel.ShowTpKmlEvent += ShowTpKml;
      NtmViewModel.HideTpKmlEvent += HideTpKml;
      NtmViewModel.Initialize();
      Dispatcher.Invoke(() =>
      {
        new LoggingFactory().Controller.CpLogger.Log("CP-853 Create UserControlNtmModule");
        var userControlNtmModule = new UserControlNtmModule(NtmViewModel);
        new LoggingFactory().Controller.CpLogger.Log("CP-853 Created UserControlNtmModule");

        NtmTab.Content = userControlNtmModule;

        TabControlMain.SelectionChanged += TabControlMainOnSelectionChanged;

        MainModel.NtmLoaded = true;
      });

      new LoggingFactory().Controller.CpLogger.Log("CP-853 InitializeNtmTab done");
    }

    /// <summary>
    /// Runs on every main-tab change once the NTM tab exists. When the newly selected TabItem is
    /// the NTM tab, the view model's disclaimer method is called with false, and the same tab is
    /// assigned back as the selection. Leaving Handled false lets the event continue routing.
    /// </summary>
    private void TabControlMainOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (sender is TabControl s)
      {
        var tb = s.SelectedItem as TabItem;
        if (tb.Name == NtmTab.Name)
        {
          NtmViewModel.ShowUkhoDisclaimer(false);
          s.SelectedItem = tb;
        }
      }
	  e.Handled = false;
    }

    /// <summary>
    /// Unloads the KML overlay by a URI built from the NTM folder path plus the fixed file name
    /// "tenp.kml".
    /// </summary>
    private void HideTpKml()
    {
      MappingControl.InvokeUnLoadKml(new Uri(NtmLocations.FullNtmFolderPath + "\\tenp.kml"));
    }

    /// <summary>
    /// When the in-force T&amp;P KML file is missing, the user is told and the map is left
    /// untouched. Otherwise the overlay is loaded, the ENC layer is switched off, and the Charts
    /// tab is selected so the overlay can be seen.
    /// </summary>
    private void ShowTpKml()
    {
      if (!File.Exists(NtmLocations.TandPInforceKmlFile))
      {
        new UserInteractionFactory().InformUser.Inform(
          new InformUserRequest
          {
            Title =  "Unable to show T&P",
            Message = "Not enough data is available to display the T&P notices on the world. Load a weekly NtM updates to create the T&P overlay."
          });
        return;
      }
      MappingControl.InvokeLoadKml(new Uri(NtmLocations.TandPInforceKmlFile));
      MappingControl.IsEncLayerEnabled = false;
      TabControlMain.SelectedValue = ChartsTab;
    }

    /// <summary>
    /// The property name is compared as a literal string, so renaming the property on
    /// MappingControl would stop this handler from ever calling SetRouteMode.
    /// </summary>
    private void MappingControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsRouteSelectionMode")
        SetRouteMode();
    }

    /// <summary>
    /// Closes the child windows along with the main window. The search window is closed only if it
    /// was ever created.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      CloseSearchWindow();
      _browserWindow?.Close(true);
    }

    /// <summary>
    /// Builds a new panel on every call, with one toggle button per WMS layer, in the model's list
    /// order. An empty layer list gives an empty panel.
    /// </summary>
    public StackPanel SetWmsMenuItems()
    {
      StackPanel stackPanel = new StackPanel();
      for (int choice = 0; choice < MainModel.WmsLayers.Count; choice++)
      {
        stackPanel.Children.Add(ParseLayerItem(MainModel.WmsLayers[choice]));
      }
      return stackPanel;
    }

    /// <summary>
    /// The layer object is stored twice: Tag is read by WmsFlipIsChecked, and DataContext by the
    /// hover preview handlers. ColorConverter.ConvertFromString parses MenuColor as a WPF colour
    /// string, such as a named colour or a '#' hex form; a string it cannot parse throws, and the
    /// menu is not built.
    /// </summary>
    private ToggleButton ParseLayerItem(WmsLayerMapLayer wmsLayerLayer)
    {
      var toggleButton = new ToggleButton
        {
          HorizontalAlignment = HorizontalAlignment.Stretch,
          VerticalAlignment = VerticalAlignment.Top,
          Margin = new Thickness(0),
          Height = 55,
          Template = (ControlTemplate)FindResource("PublicationLayerButtonBase"),
          Content = wmsLayerLayer.Name,
          ToolTip = wmsLayerLayer.Description
        };
        toggleButton.MouseEnter += PublicationLayerToggleButtonEnter;
        toggleButton.MouseLeave += PublicationLayerToggleButtonLeave;
        toggleButton.DataContext = wmsLayerLayer;
        toggleButton.Style = (System.Windows.Style)FindResource("PublicationLayerToggleButton");
        toggleButton.Tag = wmsLayerLayer;
        toggleButton.Checked += WmsFlipIsChecked;
        toggleButton.Unchecked += WmsFlipIsChecked;
        string menuColor = wmsLayerLayer.WmsLayer.MenuColor;
        toggleButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(menuColor));
        return toggleButton;
    }

    /// <summary>
    /// One handler serves both Checked and Unchecked, copying the button state into the layer's
    /// IsEnabled. IsChecked.Value is true on Checked and false on Unchecked; these buttons are not
    /// made three-state, so the null state does not arise.
    /// </summary>
    private void WmsFlipIsChecked(object sender, RoutedEventArgs e)
    {
      ((WmsLayerMapLayer)((ToggleButton)sender).Tag).IsEnabled = ((ToggleButton)sender).IsChecked.Value;
    }

    /// <summary>
    /// Same pattern as SetWmsMenuItems, applied to the model's contextual layers.
    /// </summary>
    public StackPanel SetContextMenuItems()
    {
      var stackPanel = new StackPanel();
      for (int choice = 0; choice < MainModel.ContextualLayers.Count; choice++)
      {
        stackPanel.Children.Add(ContextualLayerParseLayerItem(MainModel.ContextualLayers[choice]));
      }
      return stackPanel;
    }

    /// <summary>
    /// Mirrors ParseLayerItem for contextual layers. Tag feeds ContextualLayerFlipIsChecked,
    /// DataContext feeds the preview handlers, and the colour comes from the contextual layer's
    /// MenuColor.
    /// </summary>
    private ToggleButton ContextualLayerParseLayerItem(ContextualLayerMapLayer contextualLayerLayer)
    {
        var toggleButton = new ToggleButton
        {
          HorizontalAlignment = HorizontalAlignment.Stretch,
          VerticalAlignment = VerticalAlignment.Top,
          Margin = new Thickness(0),
          Height = 55,
          Template = (ControlTemplate)FindResource("PublicationLayerButtonBase"),
          Content = contextualLayerLayer.Name,
          ToolTip = contextualLayerLayer.Description
        };
        toggleButton.MouseEnter += PublicationLayerToggleButtonEnter;
        toggleButton.MouseLeave += PublicationLayerToggleButtonLeave;
        toggleButton.DataContext = contextualLayerLayer;
        toggleButton.Style = (System.Windows.Style)FindResource("PublicationLayerToggleButton");
        toggleButton.Tag = contextualLayerLayer;
        toggleButton.Checked += ContextualLayerFlipIsChecked;
        toggleButton.Unchecked += ContextualLayerFlipIsChecked;
        string menuColor = contextualLayerLayer.ContextualLayer.MenuColor;
        toggleButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(menuColor));
        return toggleButton;
    }

    /// <summary>
    /// Copies the toggle state into the contextual layer's IsEnabled, using the same Checked and
    /// Unchecked pairing as WmsFlipIsChecked.
    /// </summary>
    private void ContextualLayerFlipIsChecked(object sender, RoutedEventArgs e)
    {
      ((ContextualLayerMapLayer)((ToggleButton)sender).Tag).IsEnabled = ((ToggleButton)sender).IsChecked.Value;
    }


    /// <summary>
    /// plugins.xml is resolved against the process's current directory by Path.GetFullPath. The
    /// method returns an empty list when the file is absent and null when the document has no root
    /// element. Only direct children of the root named "menuitem", in any letter case, become menu
    /// items.
    /// </summary>
    public List<MenuItem> GetPlugins()
    {
      if (!File.Exists(Path.GetFullPath("plugins.xml")))
        return new List<MenuItem>();

      var uri = new Uri(Path.GetFullPath("plugins.xml"));
      var xml = new XmlDocument();
      var client = new OurWebClient();

      // The file is read through a web client opened on the file URI. The same URI later serves as
      // the base that relative plugin URLs resolve against.
      xml.Load(client.OpenRead(uri));

      if (xml.DocumentElement == null)
        return null;
      var ret = new List<MenuItem>();

      var childNodes = xml.DocumentElement.ChildNodes;
      // The index passed on is the node's position among all root children, not a count of menu
      // items. With a comment node at position 0 and a menuitem at position 1, that item's panel
      // is tagged 1.
      for (int childCount = childNodes.Count, i = 0; i < childCount; i++)
      {
        XmlNode childNode = childNodes[i];
        if (childNode.Name.ToLower() == "menuitem")
          ret.Add(ParseMenuItem(childNode, i, uri));
      }
      return ret;
    }

    /// <summary>
    /// Each plugin item uses the same click, hover-leave and stylus handlers as the built-in layer
    /// menu items, so it opens the shared LayersGrid. Its Tag holds a StackPanel of the plugin's
    /// buttons, which is itself tagged with the plugin's index. Child elements other than name,
    /// tooltip and button are ignored.
    /// </summary>
    private MenuItem ParseMenuItem(XmlNode childNode, int index, Uri uri)
    {
      var ret = new MenuItem() { MinWidth = 50, FontWeight = FontWeights.Bold };
      ret.Click += LayersGridClick;
      ret.MouseEnter += LayerMenuItemMouseEnter;
      ret.MouseLeave += StartLayersGridCloseTimer;
      ret.StylusSystemGesture += LayerMenuItemStylusSystemGesture;
      ret.Template = (ControlTemplate)FindResource("MenuItemStyle");
      var stackPanel = new StackPanel { Tag = index };
      var childNodes = childNode.ChildNodes;
      for (int childCount = childNodes.Count, i = 0; i < childCount; i++)
      {
        XmlNode childNode2 = childNodes[i];
        switch (childNode2.Name.ToLower())
        {
          case "name":
            ret.Header = childNode2.InnerText;
            // Every character that is not a letter or digit becomes '_' so the result can serve as
            // an element name; "Tide & Weather" becomes "_plugin_Tide___Weather". This name never
            // equals a built-in button's name, so MarginAnimation shows no built-in panel for it
            // and animates the grid to height 0.
            ret.Name = "_plugin_" + new string(childNode2.InnerText.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            break;
          case "tooltip":
            ret.ToolTip = childNode2.InnerText;
            break;
          case "button":
            stackPanel.Children.Add(ParseButton(childNode2, uri));
            break;
        }
      }
      ret.Tag = stackPanel;
      return ret;
    }

    /// <summary>
    /// Builds one plugin toggle button. Unknown child elements are ignored, and a button without a
    /// url keeps a null Tag, so clicking it does nothing.
    /// </summary>
    private ToggleButton ParseButton(XmlNode childNode, Uri uri)
    {
      var ret = new ToggleButton
      {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Top,
        Margin = new Thickness(0),
        Height = 55,
        Template = (ControlTemplate)FindResource("PublicationLayerButtonBase")
      };
      ret.Click += OnInformationLayerButtonClick;
      var childNodes = childNode.ChildNodes;
      for (int childCount = childNodes.Count, i = 0; i < childCount; i++)
      {
        XmlNode childNode2 = childNodes[i];
        switch (childNode2.Name.ToLower())
        {
          case "name":
            ret.Content = childNode2.InnerText;
            break;
          case "tooltip":
            ret.ToolTip = childNode2.InnerText;
            break;
          case "color":
            string s = childNode2.InnerText;
            // The colour must be exactly eight hex digits in A, R, G, B order: "FF336699" gives
            // alpha 255, red 51, green 102, blue 153. Fewer than eight characters make Substring
            // throw, and non-hex characters make Convert.ToByte throw.
            var brush = new SolidColorBrush(Color.FromArgb(Convert.ToByte(s.Substring(0,2),16), Convert.ToByte(s.Substring(2,2),16), Convert.ToByte(s.Substring(4,2),16), Convert.ToByte(s.Substring(6,2),16)));
            ret.Background = brush;
            break;
          case "url":
            // A relative url is resolved against the plugins.xml location, so "docs/a.kml" points
            // at a file beside plugins.xml, while an absolute url is used unchanged.
            ret.Tag = new Uri(uri, childNode2.InnerText);
            break;
        }
      }
      return ret;
    }

    /// <summary>
    /// KML and KMZ links are detected by a substring check anywhere in the lower-cased absolute
    /// URI, and the button's new checked state decides whether the file is loaded or unloaded on
    /// the map. Any other link is first probed with a WebRequest. A WebException, including the one
    /// thrown here for a non-OK HTTP status, ends in a message to the user instead of a browser
    /// window. Only after a successful probe is a browser window opened.
    /// </summary>
    private void OnInformationLayerButtonClick(object sender, RoutedEventArgs e)
    {
      var tgl = (ToggleButton)sender;
      if (tgl.Tag == null) return;
      var uri = (Uri)tgl.Tag;
      var uriString = uri.AbsoluteUri.ToLower();
      if (uriString.Contains(".kml") || uriString.Contains(".kmz"))
      {
        if (tgl.IsChecked == true)
          MappingControl.InvokeLoadKml(uri);
        else
          MappingControl.InvokeUnLoadKml(uri);
        return;
      }

      try
      {
        using (WebResponse webResponse = WebRequest.Create(uri).GetResponse())
        {
          // Only HTTP responses carry a status code. Other response types, such as those for file
          // URIs, pass the probe once GetResponse returns without throwing.
          if (webResponse is HttpWebResponse httpResponse)
            if (httpResponse.StatusCode != HttpStatusCode.OK)
            {
              throw new WebException();
            }
        }
      }
      catch (WebException)
      {
        // Chooses which message to show: a path containing "weekly.xml" gets the NtM-specific
        // message, and every other path gets "Document not found.".
        var isNtmUrl = uri.AbsolutePath.ToLower().Contains("weekly.xml");

        new UserInteractionFactory().InformUser.Inform(
          new InformUserRequest
          {
            Message = !isNtmUrl
                    ? "Document not found."
                    : "NtM week not loaded. Check if the NtM week is available in the NtM tab.",
            Title = "Open link"
          }
        );
        return;
      }

      // Each click opens a new browser window and overwrites the reference. It is sized 90 px
      // smaller than the main window in both directions, so a 1200 x 800 main window gives 1110 x
      // 710.
      _browserWindow = new BrowserWindow
        {
          Visibility = Visibility.Visible
        };
      _browserWindow.browser.Navigating += BeforeBrowserNavigating;
      _browserWindow.browser.Navigate(uri);
      _browserWindow.Height = ActualHeight - 3 * 30;
      _browserWindow.Width = ActualWidth - 3 * 30;
      _browserWindow.Show();
    }

    /// <summary>
    /// A browser link that leads to a KML or KMZ file is loaded into the map instead of the
    /// browser. The window is collapsed, not closed, so the _browserWindow reference stays valid.
    /// Unlike the click handler, this check does not lower-case the URI first.
    /// </summary>
    private void BeforeBrowserNavigating(object sender, NavigatingCancelEventArgs e)
    {
      // open new Uri in map
      if (e.Uri.AbsoluteUri.Contains(".kml") || e.Uri.AbsoluteUri.Contains(".kmz"))
      {
        MappingControl.InvokeLoadKml(e.Uri);
        e.Cancel = true; // this cancels the navigation.
        _browserWindow.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Convenience overload that wraps the animation in a new storyboard of its own.
    /// </summary>
    private Storyboard OpacityAnimation(DependencyObject target, double opacity, int milliseconds)
    {
      var storyboard = new Storyboard();
      return OpacityAnimation(target, opacity, milliseconds, storyboard);
    }

    /// <summary>
    /// Appends a fade of the target's Opacity to the given storyboard and returns that same
    /// storyboard. Several calls can therefore build one storyboard with many children, which is
    /// how MarginAnimation uses it.
    /// </summary>
    private Storyboard OpacityAnimation(DependencyObject target, double opacity, int milliseconds, Storyboard storyboard)
    {
      var animation = new DoubleAnimation(opacity, new Duration(TimeSpan.FromMilliseconds(milliseconds)));
      Storyboard.SetTarget(animation, target);
      Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));
      storyboard.Children.Add(animation);
      return storyboard;
    }

    /// <summary>
    /// Builds the storyboard that moves and resizes LayersGrid under the given menu item. Each fade
    /// is added to the shared storyboard ret, and each BeginStoryboard call here starts it with the
    /// children added so far. ShowLayersGrid then starts it again with the margin and height
    /// animations included. All six panels are collapsed first, so at most one panel is made
    /// visible again below.
    /// </summary>
    private Storyboard MarginAnimation(MenuItem menuItem)
    {
      var ret = new Storyboard();
      // After a fade-out the grid's Opacity stays at 0, because HideLayersGrid only collapses it,
      // so the grid is faded back to 1 here.
      if (LayersGrid.Opacity != 1)
        LayersGrid.BeginStoryboard(OpacityAnimation(LayersGrid, 1, 300, ret));

      ArcsLayersStackPanel.Visibility = Visibility.Collapsed;
      ChartLayersStackPanel.Visibility = Visibility.Collapsed;
      EncLayersStackPanel.Visibility = Visibility.Collapsed;
      AdpLayersStackPanel.Visibility = Visibility.Collapsed;
      BooksLayersStackPanel.Visibility = Visibility.Collapsed;
      DigitalBooksLayersStackPanel.Visibility = Visibility.Collapsed;

      // A panel still fully opaque from an earlier hover is faded out unless it belongs to the
      // item now under the pointer.
      if (EncLayersStackPanel.Opacity == 1 && menuItem.Name != EncButton.Name)
        EncLayersStackPanel.BeginStoryboard(OpacityAnimation(EncLayersStackPanel, 0, 300, ret));
      if (ArcsLayersStackPanel.Opacity == 1 && menuItem.Name != ArcsButton.Name)
        ArcsLayersStackPanel.BeginStoryboard(OpacityAnimation(ArcsLayersStackPanel, 0, 300, ret));
      if (ChartLayersStackPanel.Opacity == 1 && menuItem.Name != ChartButton.Name)
        ChartLayersStackPanel.BeginStoryboard(OpacityAnimation(ChartLayersStackPanel, 0, 300, ret));
      if (AdpLayersStackPanel.Opacity == 1 && menuItem.Name != AdpButton.Name)
        AdpLayersStackPanel.BeginStoryboard(OpacityAnimation(AdpLayersStackPanel, 0, 300, ret));
      if (BooksLayersStackPanel.Opacity == 1 && menuItem.Name != PilotsButton.Name)
        BooksLayersStackPanel.BeginStoryboard(OpacityAnimation(BooksLayersStackPanel, 0, 300, ret));
      if (DigitalBooksLayersStackPanel.Opacity == 1 && menuItem.Name != DigitalPilotsButton.Name)
        DigitalBooksLayersStackPanel.BeginStoryboard(OpacityAnimation(DigitalBooksLayersStackPanel, 0, 300, ret));

      var marginAnimation = new ThicknessAnimation();
      double height = 0;
      var menuItemPosition = menuItem.TransformToAncestor(this).Transform(new Point(0, 0));
      // Centres the grid horizontally under the menu item, with a fixed right margin of 85. An
      // item at X 400 with width 80, under a grid 300 wide, gives a left margin of 400 - 0.5 *
      // (300 - 80) = 290.
      marginAnimation.To = new Thickness(menuItemPosition.X - 0.5 * (LayersGrid.ActualWidth - menuItem.ActualWidth), 0, 85, 0);
      // Menu items are matched by Name, and each match sets a fixed grid height: 370 for ENC and
      // ARCS, 430 for charts and pilots, 315 for ADP and 155 for digital pilots. An item that
      // matches none of them, such as a plugin menu, leaves the height at 0.
      if (menuItem.Name == EncButton.Name)
      {
        EncLayersStackPanel.BeginStoryboard(OpacityAnimation(EncLayersStackPanel, 1, 300, ret));
        EncLayersStackPanel.Visibility = Visibility.Visible;
        height = 370;
      }
      if (menuItem.Name == ArcsButton.Name)
      {
        ArcsLayersStackPanel.BeginStoryboard(OpacityAnimation(ArcsLayersStackPanel, 1, 300, ret));
        ArcsLayersStackPanel.Visibility = Visibility.Visible;
        height = 370;
      }
      if (menuItem.Name == ChartButton.Name)
      {
        ChartLayersStackPanel.BeginStoryboard(OpacityAnimation(ChartLayersStackPanel, 1, 300, ret));
        ChartLayersStackPanel.Visibility = Visibility.Visible;
        height = 430;
      }
      if (menuItem.Name == AdpButton.Name)
      {
        AdpLayersStackPanel.BeginStoryboard(OpacityAnimation(AdpLayersStackPanel, 1, 300, ret));
        AdpLayersStackPanel.Visibility = Visibility.Visible;
        height = 315;
      }
      if (menuItem.Name == PilotsButton.Name)
      {
        BooksLayersStackPanel.BeginStoryboard(OpacityAnimation(BooksLayersStackPanel, 1, 300, ret));
        BooksLayersStackPanel.Visibility = Visibility.Visible;
        height = 430;
      }
      if (menuItem.Name == DigitalPilotsButton.Name)
      {
        DigitalBooksLayersStackPanel.BeginStoryboard(OpacityAnimation(DigitalBooksLayersStackPanel, 1, 300, ret));
        DigitalBooksLayersStackPanel.Visibility = Visibility.Visible;
        height = 155;
      }
      marginAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
      // The margin and height animations are targeted by name, so they resolve against LayersGrid
      // when ShowLayersGrid begins the storyboard on it.
      Storyboard.SetTargetName(marginAnimation, LayersGrid.Name);
      Storyboard.SetTargetProperty(marginAnimation, new PropertyPath(MarginProperty));
      ret.Children.Add(marginAnimation);

      var heightAnimation = new DoubleAnimation
      {
        To = height,
        Duration = new Duration(TimeSpan.FromMilliseconds(300))
      };
      Storyboard.SetTargetName(heightAnimation, LayersGrid.Name);
      Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(HeightProperty));
      ret.Children.Add(heightAnimation);

      return ret;
    }

    /// <summary>
    /// A checked item opens the grid on hover and resets the close interval to 500 ms; the timer
    /// stays stopped until a leave handler starts it. Hovering an unchecked item collapses the grid
    /// at once, without a fade.
    /// </summary>
    private void LayerMenuItemMouseEnter(object sender, MouseEventArgs e)
    {
      // don't execute on mouse events, they are fired after styluus events
      if (e.StylusDevice != null)
        return;
      var mnuItm = (MenuItem)sender;
      if (mnuItm.IsChecked)
      {
        ShowLayersGrid(mnuItm);
        _closingTimer.Interval = TimeSpan.FromMilliseconds(500);
      }
      else
        HideLayersGrid(sender, e);
    }

    /// <summary>
    /// The timer is stopped first, so a pending close cannot fade the grid while it is being shown.
    /// A sender that is not a MenuItem only stops the timer.
    /// </summary>
    private void ShowLayersGrid(object sender)
    {
      _closingTimer.Stop();
      if (sender is MenuItem menuItem)
      {
        LayersGrid.Visibility = Visibility.Visible;
        LayersGrid.BeginStoryboard(MarginAnimation(menuItem));
      }
    }

    /// <summary>
    /// Handles pen and touch input for the layer menu items. A tap or drag checks the item, shows
    /// the grid and starts a 2 s close timer. A hold toggles the item: checked shows the grid with
    /// a 2 s close, and unchecked schedules a 250 ms close. Other gestures do nothing. The finally
    /// block marks every gesture handled, including those from checkable items that return early.
    /// </summary>
    private void LayerMenuItemStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
    {
      try
      {
        var mnuItm = (MenuItem)sender;
        if (mnuItm.IsCheckable)
          return; // We don't want the open/close animation when using the checkable menuitems
        switch (e.SystemGesture)
        {
          case SystemGesture.Tap:
          case SystemGesture.Drag:
            {
              if (!mnuItm.IsChecked)
              {
                mnuItm.IsChecked = true;
              }
              ShowLayersGrid(sender);
              _closingTimer.Interval = TimeSpan.FromSeconds(2);
              _closingTimer.Start();
              break;
            }
          case SystemGesture.HoldEnter:
            {
              mnuItm.IsChecked = !mnuItm.IsChecked;
              if (mnuItm.IsChecked)
              {
                ShowLayersGrid(sender);
                _closingTimer.Interval = TimeSpan.FromSeconds(2);
              }
              else
              {
                _closingTimer.Interval = TimeSpan.FromMilliseconds(250);
              }
              _closingTimer.Start();
              break;
            }
        }
      }
      finally
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Stylus interaction is left to LayerMenuItemStylusSystemGesture, so this handler returns
    /// while a stylus is over the item. A mouse click toggles IsChecked and then shows the grid or
    /// collapses it immediately.
    /// </summary>
    private void LayersGridClick(object sender, RoutedEventArgs routedEventArgs)
    {
      var menuItem = (MenuItem)sender;
      if (menuItem.IsStylusOver)
        return;
      menuItem.IsChecked = !menuItem.IsChecked;

      if (menuItem.IsChecked)
        ShowLayersGrid(sender);
      else
        HideLayersGrid(sender, null);
    }

    /// <summary>
    /// Timer tick handler. It fades the visible grid to opacity 0 over 300 ms and collapses it when
    /// the fade completes. Stopping the timer makes each close happen once; while the grid is
    /// already collapsed, a tick does nothing.
    /// </summary>
    private void CloseLayersGrid(object sender, EventArgs e)
    {
      if (LayersGrid.Visibility == Visibility.Visible)
      {
        var opacityAnimation = OpacityAnimation(LayersGrid, 0, 300);
        opacityAnimation.Completed += HideLayersGrid;
        LayersGrid.BeginStoryboard(opacityAnimation);
        _closingTimer.Stop();
      }
    }

    /// <summary>
    /// Also serves as the storyboard's Completed handler, which is why it takes an EventArgs. Only
    /// Visibility changes; Opacity stays wherever the last animation left it.
    /// </summary>
    private void HideLayersGrid(object sender, EventArgs e)
    {
      LayersGrid.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The MouseEventArgs overload is attached to each plugin menu item's MouseLeave. It starts the
    /// close timer with whatever interval the last handler set.
    /// </summary>
    private void StartLayersGridCloseTimer(object sender, MouseEventArgs e)
    {
      _closingTimer.Start();
    }

    /// <summary>
    /// Same effect as the mouse overload, for events that carry plain EventArgs.
    /// </summary>
    private void StartLayersGridCloseTimer(object sender, EventArgs e)
    {
      _closingTimer.Start();
    }

    /// <summary>
    /// Stops the shared timer so a scheduled close of the layers grid does not happen.
    /// </summary>
    private void StopLayersGridCloseTimer(object sender, EventArgs e)
    {
      _closingTimer.Stop();
    }

    /// <summary>
    /// Turns on a layer's preview while the pointer is over an unchecked button. Data contexts of
    /// neither PublicationLayer nor ContextualLayerMapLayer are ignored.
    /// </summary>
    private void PublicationLayerToggleButtonEnter(object sender, MouseEventArgs e)
    {
      var dataContext = ((ToggleButton)sender).DataContext;
      if (dataContext is PublicationLayer)
      {
        if (((ToggleButton)sender).IsChecked != true)
          ((PublicationLayer)((ToggleButton)sender).DataContext).IsPreviewEnabled = true;
      }
      else if (dataContext is ContextualLayerMapLayer)
      {
        if (((ToggleButton)sender).IsChecked != true)
          ((ContextualLayerMapLayer)((ToggleButton)sender).DataContext).IsPreviewEnabled = true;
      }
    }

    /// <summary>
    /// For a PublicationLayer the preview is cleared whenever it is on, whatever the button's
    /// state. For a contextual layer it is cleared only when the button is unchecked.
    /// </summary>
    private void PublicationLayerToggleButtonLeave(object sender, MouseEventArgs e)
    {
      var dataContext = ((ToggleButton)sender).DataContext;
      if (dataContext is PublicationLayer)
      {
        if (((PublicationLayer)((ToggleButton)sender).DataContext).IsPreviewEnabled)
          ((PublicationLayer)((ToggleButton)sender).DataContext).IsPreviewEnabled = false;
      }
      else if (dataContext is ContextualLayerMapLayer)
      {
        if (((ToggleButton)sender).IsChecked != true)
          ((ContextualLayerMapLayer)((ToggleButton)sender).DataContext).IsPreviewEnabled = false;
      }
    }


    /// <summary>
    /// The grid selection is copied to an array first, because the model calls below change the
    /// working set the grid shows, and with it SelectedItems. Grid-selected rows fall into three
    /// groups: not IsSelected, left alone; IsSelected without a permit, removed; IsSelected with a
    /// permit, toggled off but kept. With rows A unselected, B selected without a permit and C
    /// selected with one, B is removed, C is deselected and A is unchanged.
    /// </summary>
    private void DeleteSelectedPublications(object sender, RoutedEventArgs e)
    {
      var publicationList = new Publication[WorkingFolioGrid.SelectedItems.Count];
      WorkingFolioGrid.SelectedItems.CopyTo(publicationList, 0);

      var toRemove = new List<Publication>();
      var toDeselect = new List<Publication>();
      var unselected = new List<Publication>();

      foreach (var p in publicationList)
      {
        if (!p.IsSelected)
          unselected.Add(p);
        else if (p.Permit == null && p.IsSelected)
        {
          toRemove.Add(p);
        }
        else
          toDeselect.Add(p);
      }
      // Removals run before toggles, and both run as one batch inside a VisualActionsSuspender
      // scope.
      using (new VisualActionsSuspender())
      {
        if (toRemove.Count > 0)
        {
          MainModel.RemovePublications(toRemove);
        }
        if (toDeselect.Count > 0)
        {
          MainModel.ToggleIsSelected(toDeselect);
        }
      }
    }

    /// <summary>
    /// Same grouping as DeleteSelectedPublications, except that grid-selected rows whose
    /// publication is not IsSelected are toggled on. The three lists do not overlap, so each
    /// ToggleIsSelected call flips only its own rows.
    /// </summary>
    private void WorkingFolioSelectionBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      var publicationList = new Publication[WorkingFolioGrid.SelectedItems.Count];
      WorkingFolioGrid.SelectedItems.CopyTo(publicationList, 0);

      var toRemove = new List<Publication>();
      var toDeselect = new List<Publication>();
      var toSelect = new List<Publication>();

      foreach (var p in publicationList)
      {
        if (!p.IsSelected)
          toSelect.Add(p);
        else if (p.Permit == null && p.IsSelected)
        {
          toRemove.Add(p);
        }
        else
          toDeselect.Add(p);
      }
      using (new VisualActionsSuspender())
      {
        if (toRemove.Count > 0)
        {
          MainModel.RemovePublications(toRemove);
        }
        if (toDeselect.Count > 0)
        {
          MainModel.ToggleIsSelected(toDeselect);
        }
        if (toSelect.Count > 0)
        {
          MainModel.ToggleIsSelected(toSelect);
        }
      }
    }

    /// <summary>
    /// The save question appears only when the model has undo or redo history. Cancel aborts. Yes
    /// runs the save dialog and aborts if that dialog did not complete. No discards the changes.
    /// _saveCompleted reflects only whether the save dialog returned successfully.
    /// </summary>
    private void NewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      using (new UserActionScope())
      {
        var imainModel = DataContext as IMainModel;
        if (imainModel != null)
        {
          if (imainModel.CanUndo || imainModel.CanRedo)
          {
            var dialogResult = new UserInteractionFactory().AskUser.Question("New", "Do you want to save the changes?", true);
            if (dialogResult == DialogResultEnum.Cancel)
              return;

            if (dialogResult == DialogResultEnum.Yes)
            {
              SaveCommandExecuted(sender, e);
              if (!_saveCompleted)
                return;
            }
          }

          using (new VisualActionsSuspender())
          {
            imainModel.New();
          }
        }
      }
    }

    /// <summary>
    /// Undo runs only when DataContext is an IMainModel, inside a VisualActionsSuspender scope.
    /// </summary>
    private void UndoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        using (new VisualActionsSuspender())
        {
          MainModel.Undo();
        }
      }
    }

    /// <summary>
    /// CanExecute starts out false, so the command stays disabled when DataContext is not an
    /// IMainModel, for example after Dispose.
    /// </summary>
    private void UndoCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        e.CanExecute = MainModel.CanUndo;
      }
    }

    /// <summary>
    /// Mirrors UndoCommand_Executed for redo.
    /// </summary>
    private void RedoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        using (new VisualActionsSuspender())
        {
          MainModel.Redo();
        }
      }
    }

    /// <summary>
    /// Mirrors UndoCommand_CanExecute, reading CanRedo instead.
    /// </summary>
    private void RedoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        e.CanExecute = MainModel.CanRedo;
      }
    }

    private void OpenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      OpenFile();
    }

    /// <summary>
    /// Public entry point for the open dialog. A cancelled dialog or a blank path does nothing;
    /// otherwise ImportFileManager receives the chosen path and handles the file.
    /// </summary>
    public void OpenFile()
    {
      OpenFileDialogRequest openFileDialogRequest = new OpenFileDialogRequest();
      // The first entry lists every supported extension together, the following entries give one
      // group per file kind, and the last entry allows all files.
      openFileDialogRequest.Filter = "All supported formats|*.dof;*.ord;*.pmt;*.ncp;*.cpupdate;*.kml;*.kmz;*.ntm*;*.txt;*.xml;*.grb;*.cplf;*.rtz;*.rou;*.rt3;*.rtu;*.rtx;*.txt;*.csv;*.bod;|Chartplanner Files (*.dof)|*.dof|Caim order files (*.ord)|*.ord|Permit files (*.pmt, *.ncp)|*.pmt;*.ncp|Update files (*.cpupdate)|*.cpupdate|Kml files (*.kmz, *.kml)|*.kmz;*.kml|Ntm Files(*.ntm)|*.ntm*|Text files (*.txt)|*.txt|ChartCo PassageManager (*.xml)|*.xml|Grib files (*.grb)|*.grb|License file (*.cplf)|*.cplf|All files (*.*)|*.*";
      if (new IoFactory().Controller.OpenFileDialogController.ShowDialog(openFileDialogRequest, out string str) && !string.IsNullOrWhiteSpace(str))
      {
        ImportFileManager.OpenFile(str);
      }
    }

    /// <summary>
    /// Sets _saveCompleted from the dialog result before writing, which NewCommandExecuted relies
    /// on. Publications are written in SortId order, together with a snapshot of the route's
    /// waypoints. The extension is compared in lower case, so ".DOF" counts as a .dof file; a name
    /// with any other extension writes nothing.
    /// </summary>
    private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var saveFileDialogRequest = new SaveFileDialogRequest
      {
        DefaultExt = ".dof",
        Filter = "Chartplanner file (*.dof)|*.dof|Text file (*.txt)|*.txt",
        RestoreDirectory = true
      };
      var response = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(saveFileDialogRequest);
      _saveCompleted = response.RunSuccessful;
      if (response.RunSuccessful)
      {
        var publications = MainModel.WorkingSet.OrderBy(p => p.SortId).ToList();
        var waypoints = MainModel.Route.Waypoints.ToList();

        if (Path.GetExtension(response.ChoosenFileName).ToLower() == ".dof")
        {
          new WriteDofFileFactory().WriteDofFile.Write(response.ChoosenFileName, DofType.Save, "", "3", "0", publications,
            waypoints);
        }
        else
        if (Path.GetExtension(response.ChoosenFileName).ToLower() == ".txt")
        {
          // Only with the DistributorChartplanner setting is the user asked whether to include
          // additional information in the text file. Otherwise the shorter overload is used.
          if (GlobalSettingsManager.GetSetting<bool>(s => s.DistributorChartplanner))
          {
            bool writeAdditionalInfo = new UserInteractionFactory().AskUser.Question("vraagje", "Include descrpition etc??", false) ==
                                       DialogResultEnum.Yes;
            WriteTextFile.Write(response.ChoosenFileName, publications, MainModel.Route.Legs, writeAdditionalInfo);
          }
          else
          {
            WriteTextFile.Write(response.ChoosenFileName, publications, MainModel.Route.Legs);
          }          
        }
      }
    }

    /// <summary>
    /// Written by SaveCommandExecuted and read by NewCommandExecuted right after calling it.
    /// </summary>
    private bool _saveCompleted;

    /// <summary>
    /// Created on first access with the current model and reused afterwards, so search state set on
    /// it carries over between searches.
    /// </summary>
    private SearchWindow SearchWindow
    {
      get { return _searchWindow  ?? (_searchWindow = new SearchWindow {IMainModel = (IMainModel) DataContext}); }
    }

    /// <summary>
    /// Goes through the field, so closing does not create a window only to close it.
    /// </summary>
    private void CloseSearchWindow()
    {
      if (_searchWindow != null)
        SearchWindow.Close(true);
    }

    /// <summary>
    /// The sender decides which subset of the catalogue is searched: chart MISC items with band
    /// CRT, NP MISC items with band NP, eBooks, or eNP items without coverages. IsEbookSearch is
    /// reset to false first and set to true only for the eBook subset. The search text is cleared
    /// and the set re-filtered before the modal dialog opens.
    /// </summary>
    private void SearchForPublication(object sender, RoutedEventArgs e)
    {
      List<Publication> publications = null;
      SearchWindow.IsEbookSearch = false;
      if (Equals(sender, ChartsMiscSearchButton))
      {
        publications = MainModel.Publications.Where(p => (p.TypeName == "MISC")).Where(p => (p.ScaleOrUsageBand == "CRT")).ToList();
      }
      else if (Equals(sender, NpMiscSearchButton))
      {
        publications = MainModel.Publications.Where(p => (p.TypeName == "MISC")).Where(p => (p.ScaleOrUsageBand == "NP")).ToList();
      }
      else if (Equals(sender, EBooksMenuItem))
      {
        publications = MainModel.Publications.Where(p => p.TypeName == "eBook").ToList();
        SearchWindow.IsEbookSearch = true;
      }
      else if (Equals(sender, ENpMiscSearchButton))
      {
        publications = MainModel.Publications.Where(p => (p.TypeName == "eNP")).Where(p => (p.Coverages == null || p.Coverages.Count == 0)).ToList();
      }
      SearchWindow.SearchablePublicationSet = publications;
      SearchWindow.SearchPorts = false;
      SearchWindow.IsFind = false;
      SearchWindow.TextBox.Text = "";
      SearchWindow.FilterSearchableSet();
      SearchWindow.ShowDialog();
    }

 

    /// <summary>
    /// Searches the whole catalogue, ports included, without clearing the previous search text.
    /// After the modal dialog closes, a chosen item is zoomed to on the map and the Charts tab is
    /// selected.
    /// </summary>
    private void FindCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      SearchWindow.SearchablePublicationSet = MainModel.Publications;
      SearchWindow.SearchPorts = true;
      SearchWindow.IsFind = true;
      SearchWindow.IsEbookSearch = true;
      SearchWindow.FilterSearchableSet();
      SearchWindow.ShowDialog();
      if (SearchWindow.SelectedItem != null)
      {
        MappingControl.ZoomOnItem(SearchWindow.SelectedItem);
        TabControlMain.SelectedValue = ChartsTab;
      }
    }


    /// <summary>
    /// Runs the selection print only when DataContext is an IMainModel.
    /// </summary>
    private void PrintSelectionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        PrintSelection_Click(sender, e);
      }
    }

    /// <summary>
    /// The command is enabled only while the working set has items.
    /// </summary>
    private void PrintSelectionCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        e.CanExecute = MainModel.WorkingSetHasItems;
      }
    }

    /// <summary>
    /// Runs the route print only when DataContext is an IMainModel.
    /// </summary>
    private void PrintRouteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        PrintRoute_Click(sender, e);
      }
    }

    /// <summary>
    /// Printing the route needs at least one waypoint.
    /// </summary>
    private void PrintRouteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if (DataContext is IMainModel)
      {
        e.CanExecute = MainModel.Route.Waypoints.Count > 0;
      }
    }

    /// <summary>
    /// The point, area, route and pick-report buttons all call SetRouteMode, which looks only at
    /// RouteButton's state.
    /// </summary>
    private void PointButtonClick(object sender, RoutedEventArgs e)
    {
      SetRouteMode();
    }

    private void AreaButtonClick(object sender, RoutedEventArgs e)
    {
      SetRouteMode();
    }

    private void RouteButtonClick(object sender, RoutedEventArgs e)
    {
      SetRouteMode();
    }

    private void EncViewerPickReportButtonClick(object sender, RoutedEventArgs e)
    {
      SetRouteMode();
    }

    /// <summary>
    /// Reveals RouteAddChartsMenuItem by growing its width from 0 to 65 over 300 ms while
    /// RouteButton is checked, and shrinks it from its current width to 0 otherwise. Width reads
    /// the animated value, so after a reveal it is 65 and a repeated call starts no new animation.
    /// </summary>
    private void SetRouteMode()
    {
      DoubleAnimation animation;
      if (RouteButton.IsChecked)
      {
        if (RouteAddChartsMenuItem.Width != 65)
        {
          animation = new DoubleAnimation(0, 65, new Duration(TimeSpan.FromMilliseconds(300)));
          RouteAddChartsMenuItem.BeginAnimation(WidthProperty, animation);
        }
      }
      else
      {
        animation = new DoubleAnimation(RouteAddChartsMenuItem.Width, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        RouteAddChartsMenuItem.BeginAnimation(WidthProperty, animation);
      }
    }

    /// <summary>
    /// The delete button is enabled only while at least one grid row is selected.
    /// </summary>
    private void WorkingFolioGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      DeleteSelectedPublicationsButton.IsEnabled = WorkingFolioGrid.SelectedItems.Count > 0;
    }

    /// <summary>
    /// Only double-clicks on a Publication row act. Handled is set so the double-click goes no
    /// further.
    /// </summary>
    private void WorkingFolioGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (WorkingFolioGrid.SelectedItem is Publication publication)
      {
        // First remove the rest.
        MappingControl.InvokeRemoveHighlight();
        MappingControl.RemoveAttention();
        // invoke
        MappingControl.AddAttention(publication);
        // Actual select
        if (TabControlMain.SelectedItem != ChartsTab)
        {
          TabControlMain.SelectedItem = ChartsTab;
        }
        e.Handled = true;
      } 
    }

    private void SelectFromRouteButtonClick(object sender, RoutedEventArgs e)
    {
      MappingControl.InvokeSelectFromRoute();
    }

    /// <summary>
    /// Adds the publications along the current route to the cart. The obsolete-member warning is
    /// suppressed only around that call.
    /// </summary>
    private void RoutePubsButtonClick(object sender, RoutedEventArgs e)
    {
      var routePubs = new RoutePublications(MainModel, MappingControl);
#pragma warning disable CS0618 // Type or member is obsolete
      routePubs.AddPublicationsOnRouteToCart();
#pragma warning restore CS0618 // Type or member is obsolete
    }

    /// <summary>
    /// Returns early if the map has no size yet, because a zero-sized RenderTargetBitmap cannot be
    /// created. The encoder is chosen from the extension in lower case: .jpg gives JPEG, .png gives
    /// PNG, and anything else, ".jpeg" included, shows an error and writes nothing.
    /// </summary>
    private void SaveAsImage_Click(object sender, RoutedEventArgs e)
    {
      if (MappingControl.ActualWidth == 0 || MappingControl.ActualHeight == 0)
        return;
      var saveFileDialogRequest = new SaveFileDialogRequest
      {
        DefaultExt = ".png",
        Filter = "JPEG file (*.jpg)|*.jpg|PNG file (*.png)|*.png",
        RestoreDirectory = true
      };
      var response = new IoFactory().Controller.SaveFileDialogCtrl.SaveFileDialog(saveFileDialogRequest);
      if (response.RunSuccessful)
      {
        var extension = Path.GetExtension(response.ChoosenFileName);
        if (String.IsNullOrWhiteSpace(extension))
        {
          new UserInteractionFactory().Error.Show("Unsupported file extension", "File extension could not be determined.", Environment.StackTrace);
          return;
        }

        BitmapEncoder encoder;
        switch (extension.ToLower())
        {
          case ".jpg":
            encoder = new JpegBitmapEncoder();
            break;

          case ".png":
            encoder = new PngBitmapEncoder();
            break;

          default:
            new UserInteractionFactory().Error.Show("Unsupported file extension", $"Unsupported file extension '{extension}'", Environment.StackTrace);
            return;
        }
        // The map is rendered at its current layout size, truncated to whole pixels, so 812.6 x
        // 540.2 becomes 812 x 540. File.Create overwrites an existing file.
        var bitmap = new RenderTargetBitmap((int)MappingControl.ActualWidth, (int)MappingControl.ActualHeight, 0, 0, PixelFormats.Pbgra32);
        bitmap.Render(MappingControl);
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using (var stream = File.Create(response.ChoosenFileName))
        {
          encoder.Save(stream);
        }
      }
    }

    /// <summary>
    /// The wait cursor set here is restored only inside the preview callback, when the preview
    /// window is created. The page size comes from the default print queue's default ticket.
    /// Without a queue it falls back to A4 with width and height given in 1/96 inch: 297 mm is
    /// 1122.52 and 210 mm is 793.70, so this fallback is landscape.
    /// </summary>
    private void PrintSelection_Click(object sender, RoutedEventArgs e)
    {
      var oldCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;
      PageMediaSize pageSize;
      using (var printQueue = new LocalPrintServer().DefaultPrintQueue)
      {
        pageSize = printQueue != null ? printQueue.DefaultPrintTicket.PageMediaSize : new PageMediaSize(PageMediaSizeName.ISOA4, 1122.51968503937, 793.700787401575);
      }

      // The template's last block must be a Table with at least one row group; rows are appended
      // to its first group.
      var flowDocument = (FlowDocument)XamlReader.Load(System.Windows.Application.GetResourceStream(new Uri("Templates/PublicationSelection.xaml", UriKind.Relative)).Stream);
      flowDocument.PageHeight = (double)pageSize.Height;
      flowDocument.PageWidth = (double)pageSize.Width;
      flowDocument.PagePadding = new Thickness(48, 48, 48, 48);

      var rows = ((Table)flowDocument.Blocks.LastBlock).RowGroups[0].Rows;
      // Only publications with IsSelected are printed, in SortId order, one row each with name,
      // description and band. A fourth cell with the permit expiry date is added only when a
      // permit exists.
      foreach (var publication in MainModel.WorkingSet.Where(i => i.IsSelected).OrderBy(p => p.SortId))
      {
        var row = new TableRow();
        row.Cells.Add(new TableCell(new Paragraph(new Run(publication.Name))));
        row.Cells.Add(new TableCell(new Paragraph(new Run(publication.Description))));
        row.Cells.Add(new TableCell(new Paragraph(new Run(publication.ScaleOrUsageBand))));

        var permit = publication.Permit;
        if (permit != null)
        {
          row.Cells.Add(new TableCell(new Paragraph(new Run(permit.ExpireDate.ToShortDateString()))
          { TextAlignment = TextAlignment.Right }));
        }
        rows.Add(row);
        // Each part gets its own row below the publication: an empty first cell, then the part's
        // description and band, indented 12 px.
        var parts = publication.Parts;
        if (parts != null)
        {
          foreach (var part in parts)
          {
            row = new TableRow();
            row.Cells.Add(new TableCell());
            row.Cells.Add(new TableCell(new Paragraph(new Run(part.Description))
            { Padding = new Thickness(12, 0, 0, 0) }));
            row.Cells.Add(new TableCell(new Paragraph(new Run(part.ScaleOrUsageBand))
            { Padding = new Thickness(12, 0, 0, 0) }));
            rows.Add(row);
          }
        }
      }

      // The paginator is given the same page size as the flow document, so the preview paginates
      // to the chosen paper.
      var paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
      paginator.PageSize = new Size(flowDocument.PageWidth, flowDocument.PageHeight);

      XpsPrintPreview.ShowDialog(paginator, document =>
      {
        Mouse.OverrideCursor = oldCursor;
        return new PrintPreviewWindow
        {
          DataContext = document
        };
      });
    }

    /// <summary>
    /// Prints one table row per route leg. The cursor saved here is restored in the preview
    /// callback, as in PrintSelection_Click, though this method does not set a wait cursor. The
    /// fallback A4 size here is portrait, with width 793.70 and height 1122.52.
    /// </summary>
    private void PrintRoute_Click(object sender, RoutedEventArgs e)
    {
      var oldCursor = Mouse.OverrideCursor;

      PageMediaSize pageSize;
      using (var printQueue = new LocalPrintServer().DefaultPrintQueue)
      {
        pageSize = printQueue != null ? printQueue.DefaultPrintTicket.PageMediaSize : new PageMediaSize(PageMediaSizeName.ISOA4, 793.700787401575, 1122.51968503937);
      }

      var flowDocument = (FlowDocument)XamlReader.Load(System.Windows.Application.GetResourceStream(new Uri("Templates/Route.xaml", UriKind.Relative)).Stream);
      flowDocument.PageHeight = (double)pageSize.Height;
      flowDocument.PageWidth = (double)pageSize.Width;
      flowDocument.PagePadding = new Thickness(48, 48, 48, 48);

      var rows = ((Table)flowDocument.Blocks.LastBlock).RowGroups[0].Rows;
      var converter = new PointToPositionConverter();

      var totalDistance = 0.0;
      foreach (var leg in MainModel.Route.Legs)
      {
        var row = new TableRow();
        // Positions are formatted by PointToPositionConverter in the current culture, as it would
        // format them for display.
        row.Cells.Add(new TableCell(new Paragraph(new Run((string)converter.Convert(leg.From.Position, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)))));
        row.Cells.Add(new TableCell(new Paragraph(new Run((string)converter.Convert(leg.To.Position, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)))));
        row.Cells.Add(new TableCell(new Paragraph(new Run(leg.Distance.ToString("0.0") + " NM"))
        { TextAlignment = TextAlignment.Right }));
        // Running total: with legs of 12.34 and 5.0 NM, the rows show "12.3 NM" / "12.3 NM" and
        // then "5.0 NM" / "17.3 NM".
        totalDistance += leg.Distance;
        row.Cells.Add(new TableCell(new Paragraph(new Run(totalDistance.ToString("0.0") + " NM"))
        { TextAlignment = TextAlignment.Right }));
        row.Cells.Add(new TableCell(new Paragraph(new Run(leg.InitialCourse.ToString("0.0") + " °"))
        { TextAlignment = TextAlignment.Right }));
        // A LegType of 0 on the leg's From waypoint prints "RL"; any other value prints "GC".
        row.Cells.Add(new TableCell(new Paragraph(new Run((leg.From.LegType == 0 ? "RL" : "GC")))
        { TextAlignment = TextAlignment.Right }));
        rows.Add(row);
      }

      var paginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
      paginator.PageSize = new Size(flowDocument.PageWidth, flowDocument.PageHeight);

      XpsPrintPreview.ShowDialog(paginator, document =>
      {
        Mouse.OverrideCursor = oldCursor;
        return new PrintPreviewWindow
        {
          DataContext = document
        };
      });
    }

    /// <summary>
    /// Public routed command, so XAML can bind its print-route handlers to it.
    /// </summary>
    public static readonly RoutedUICommand PrintRoute = new RoutedUICommand("Print route", "PrintRoute", typeof(MainWindow));

    /// <summary>
    /// Delegates the whole export to the route export controller.
    /// </summary>
    private void ExportRoute_Click(object sender, RoutedEventArgs e)
    {
      new RouteFactory().Controllers.ExportRoute.Export();
    }

    /// <summary>
    /// When the list view becomes visible, its height grows from 0 to 25 px per item over 200 ms: 4
    /// items give 100 px. Hiding the list starts no animation.
    /// </summary>
    private void ListBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var listBox = (ListView)sender;
      if ((bool)e.NewValue)
        listBox.BeginAnimation(HeightProperty, new DoubleAnimation(0, listBox.Items.Count * 25, new Duration(TimeSpan.FromMilliseconds(200))));
    }

    /// <summary>
    /// Same flow as OpenFile, with its own copy of the filter string; both copies must be edited
    /// together.
    /// </summary>
    private void OpenFileButton_Click(object sender, RoutedEventArgs e)
    {
      var openFileRequest = new OpenFileDialogRequest
      {
        Filter = "All supported formats|*.dof;*.ord;*.pmt;*.ncp;*.cpupdate;*.kml;*.kmz;*.ntm*;*.txt;*.xml;*.grb;*.cplf;*.rtz;*.rou;*.rt3;*.rtu;*.rtx;*.txt;*.csv;*.bod;|Chartplanner Files (*.dof)|*.dof|Caim order files (*.ord)|*.ord|Permit files (*.pmt, *.ncp)|*.pmt;*.ncp|Update files (*.cpupdate)|*.cpupdate|Kml files (*.kmz, *.kml)|*.kmz;*.kml|Ntm Files(*.ntm)|*.ntm*|Text files (*.txt)|*.txt|ChartCo PassageManager (*.xml)|*.xml|Grib files (*.grb)|*.grb|License file (*.cplf)|*.cplf|All files (*.*)|*.*"
      };
      if (new IoFactory().Controller.OpenFileDialogController.ShowDialog(openFileRequest, out string str) && !String.IsNullOrWhiteSpace(str))
      {
        ImportFileManager.OpenFile(str);
      }
    }

    /// <summary>
    /// Switches the main tab control to the Charts tab.
    /// </summary>
    private void SetChartsTab(object sender, RoutedEventArgs e)
    {
      TabControlMain.SelectedValue = ChartsTab;
    }

    /// <summary>
    /// Clipboard access can throw while another process holds the clipboard. Any exception is
    /// logged and reported, and nothing is imported. Empty or whitespace text is ignored. The
    /// import result is shown as details only when it is non-empty after trimming.
    /// </summary>
    private void PasteFromClipBoard(object sender, RoutedEventArgs e)
    {
      string s;
      try
      {
        s = Clipboard.GetText();
      }
      catch (Exception exc)
      {
        new LoggingFactory().Controller.CpLogger.Log(exc);
        new UserInteractionFactory().InformUser.Inform(
        new InformUserRequest
        {
          Title = "An error occurred",
          Message =
            "Chartplanner cannot access the clipboard right now. Please try again later.",
          Details = "The error was: " + exc.Message
        });
        return;
      }
      if (string.IsNullOrWhiteSpace(s))
      {
        return;
      }

      var importMessage = ImportText.Import(s, (IMainModel)DataContext).Trim();
      if (!string.IsNullOrEmpty(importMessage))
      {
        new UserInteractionFactory().InformUser.Inform(
          new InformUserRequest
          {
            Message = "Import done. Click 'Show details' for more information",
            Title = "Import complete",
            Details = importMessage
          }
          );
      }
    }

    /// <summary>
    /// Delete goes through the same grouping rules as the delete button, then clears the grid
    /// selection.
    /// </summary>
    private void WorkingFolioGrid_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete)
      {
        DeleteSelectedPublications(sender, e);
        WorkingFolioGrid.SelectedItem = null;
      }
    }

    /// <summary>
    /// Checking the box toggles on every publication that is not IsSelected. Unchecking applies the
    /// rules in the comment below. Only one branch fills its lists, and removals run before toggles
    /// inside the suspender scope.
    /// </summary>
    private void SelectAllPublications_Checked(object sender, RoutedEventArgs e)
    {
      var removed = new List<Publication>();
      var deselected = new List<Publication>();
      var selected = new List<Publication>();

      if (SelectAllPublicationCheckBox.IsChecked == true)
      {
        foreach (var p in MainModel.WorkingSet)
        {
          if (!p.IsSelected)
            selected.Add(p);
        }
      }
      else
      {
        foreach (var p in MainModel.WorkingSet)
        {
          // Unchecking removes selected rows without a permit. Other selected rows are toggled
          // off, and unselected rows are left as they are.
          if (p.Permit == null && p.IsSelected)
            removed.Add(p);
          else if (p.IsSelected)
            deselected.Add(p);
        }
      }

      using (new VisualActionsSuspender())
      {
        if (removed.Count > 0)
        {
          MainModel.RemovePublications(removed);
        }

        if (deselected.Count > 0)
        {
          MainModel.ToggleIsSelected(deselected);
        }

        if (selected.Count > 0)
        {
          MainModel.ToggleIsSelected(selected);
        }
      }
    }

    /// <summary>
    /// Rewrites ImportTextBox so it holds only chart numbers, one per line. A number starts at a
    /// digit from 1 to 9, so a leading 0 cannot start one; it continues over digits, and a
    /// following character in the range 'A' to 'z' is appended and ends it. For "Charts 1234, 56A
    /// x" the result is "1234\r\n56A\r\n". Some characters between 'Z' and 'a', such as '_', also
    /// fall in that range.
    /// </summary>
    private void CleanUp(object sender, RoutedEventArgs e)
    {
      var importtext = ImportTextBox.Text; //get text from import box
      ImportTextBox.Text = "";

      for (int i = 0; i < importtext.Length; i++)
      {
        if ((importtext[i] >= '1' && importtext[i] <= '9')) // Look for chart numbers e.g. 1234
        {
          string chartnumber = "";
          bool nextpart;
          do
          {
            // A digit is consumed and the loop continues. Both ending branches leave i on the
            // ending character, and the outer loop's i++ then steps past it.
            if (importtext[i] >= '0' && importtext[i] <= '9') // Part of the number, find next value
            {
              chartnumber = chartnumber + importtext[i];
              i++; // next char
              nextpart = true;
            }
            else if (importtext[i] >= 'A' && importtext[i] <= 'z') // A suffix ends the chart number
            {
              chartnumber = chartnumber + importtext[i];
              ImportTextBox.Text = ImportTextBox.Text + chartnumber + "\r\n";
              nextpart = false;
            }
            else
            {
              ImportTextBox.Text = ImportTextBox.Text + chartnumber + "\r\n";
              nextpart = false;
            }

            // A number that runs to the end of the text is written here, since the loop then exits
            // with nextpart still true: "12" becomes "12\r\n".
            if (i == importtext.Length)
            {
              ImportTextBox.Text = ImportTextBox.Text + chartnumber + "\r\n";
            }
          } while (nextpart && i < importtext.Length);

        }

      }
    }

    /// <summary>
    /// Imports the cleaned box text into the model and shows the import result as details when it
    /// is not blank.
    /// </summary>
    private void ImportTextFromCleanUp(object sender, RoutedEventArgs e)
    {
      string resultSet = ImportText.Import(ImportTextBox.Text, (IMainModel)DataContext);
      if (!string.IsNullOrEmpty(resultSet.Trim()))
      {
        new UserInteractionFactory().InformUser.Inform(
          new InformUserRequest
          {
            Message = "Import done. Click 'Show details' for more information",
            Title = "Import complete",
            Details = resultSet
          }
          );
      }
    }

    /// <summary>
    /// A normal file drop opens each path in order. A drop that carries FileGroupDescriptor and
    /// FileContents holds files without paths: each stream is written to a new temporary file,
    /// which is then opened. The names array supplies only the count. Any exception shows an error
    /// dialog and skips the remaining files.
    /// </summary>
    private void WindowDrop(object sender, DragEventArgs e)
    {
      try
      {
        if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
        {
          IEnumerable<string> filenames = e.Data.GetData(DataFormats.FileDrop, true) as string[];
          if (filenames != null)
            foreach (var filename in filenames)
            {
              ImportFileManager.OpenFile(filename);
            }
        }
        else if (e.Data.GetDataPresent("FileContents") && e.Data.GetDataPresent("FileGroupDescriptor"))
        {
          var dataObject = new OutlookDataObject(e.Data);
          var filenames = (String[])dataObject.GetData("FileGroupDescriptor");
          var filestreams = (MemoryStream[])dataObject.GetData("FileContents");

          for (int i = 0; i < filenames.Length; i++)
          {
            var fileStream = filestreams[i];
            var tempPath = Path.Combine(new TempPathFactory().TempPathController.GetTempFileName());
            using (var sourceFile = File.Create(tempPath))
            {
              fileStream.WriteTo(sourceFile);
              sourceFile.Close();
            }
            ImportFileManager.OpenFile(tempPath);
          }
        }
      }
      catch (Exception exception)
      {
        new UserInteractionFactory().Error.Show(exception);
      }
    }

    /// <summary>
    /// Errors from loading the track route are shown in an error dialog instead of propagating.
    /// </summary>
    private void ButtonImportTrack_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        MainModel.LoadTrackShipRoute();
      }
      catch (Exception exception)
      {
        new UserInteractionFactory().Error.Show(exception);
      }
    }
    /// <summary>
    /// Same error handling for loading the track cell usage.
    /// </summary>
    private void ButtonImportTrackCellUsage_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        MainModel.LoadTrackShipCellUsage();
      }
      catch (Exception exception)
      {
        new UserInteractionFactory().Error.Show(exception);
      }
    }

    /// <summary>
    /// Saving is enabled when there is anything to write: working-set items or at least one
    /// waypoint.
    /// </summary>
    private void SaveCommand_CanSave(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = MainModel.WorkingSetHasItems || MainModel.Route.Waypoints.Count > 0;
    }



    /// <summary>
    /// While a user task is running, the tasks window is shown and the check is repeated
    /// afterwards, so tasks that have finished or been cancelled meanwhile no longer block closing.
    /// If any are still running, closing is cancelled. Otherwise ongoing route checks and all
    /// system tasks are cancelled, and the window is allowed to close.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      IBackgroundTaskManager backgroundTaskManager = new BackgroundTaskManagerFactory().BackgroundTaskManager;
      if (backgroundTaskManager.IsUserTaskInProgress())
      {
        new BackgroundTaskManagerFactory().GetTasksWindow().ShowTasksForCompletion(
          "Chartplanner cannot close because one or more background tasks are still running. See below." + Environment.NewLine +
          "Please wait until these tasks have finished or cancel the tasks and then close this window.");
      }

      // Cancel closing if there are background tasks still running
      if (backgroundTaskManager.IsUserTaskInProgress())
      {
        e.Cancel = true;
        return;
      }

      // Cancel any ongoing route checks and system tasks
      MainModel.RouteCheckDispatcher.CancelOngoingTasks();
      backgroundTaskManager.CancellAllSystemTasks();
      e.Cancel = false;
    }
  }
}
