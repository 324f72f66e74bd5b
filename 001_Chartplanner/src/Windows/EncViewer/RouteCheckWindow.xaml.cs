namespace Chartplanner.Windows.EncViewer
{
    using System.Windows;
    using System.Windows.Input;
    using Chartplanner.EncViewer.RouteChecks;
    using Chartplanner.Mapping;
    using Chartplanner.Mapping.Data;
    using Chartplanner.Model;
    using ENCX;

    /// <summary>
    /// Interaction logic for RouteCheckWindow.xaml: lists the features that a route check found
    /// on the route's legs.
    /// </summary>
    public partial class RouteCheckWindow
    {
        private readonly RouteCheckViewModel _viewModel;

        /// <summary>
        /// Opened from the map: the view model it creates decides whether the progress window or
        /// the result window is shown.
        /// </summary>
        internal RouteCheckWindow(IMainModel mainModel, LayerContainer layerContainer, S57Draw s57Draw, MapView mapView)
            : this(null)
        {
            _viewModel = new RouteCheckViewModel(mainModel, this, layerContainer, s57Draw, mapView);
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Shows the results of the view model's route check.
        /// </summary>
        internal RouteCheckWindow(RouteCheckViewModel routeCheckViewModel)
        {
            this.Owner = Application.Current?.MainWindow;
            _viewModel = routeCheckViewModel;
            this.DataContext = routeCheckViewModel;
            this.InitializeComponent();
        }

        public void ShowRouteCheckResult() => _viewModel.ShowRouteCheckResult();

        private void OnItemDoubleClick(object sender, MouseButtonEventArgs e) => _viewModel.NavigateToFeature();
    }
}
