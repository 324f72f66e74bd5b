/*
 * Pairs a CardButton view that has no logic with a view model exposing one module action to
 * bindings. CardButtonViewModel reads visibility, tooltip, health, task info and executability
 * live from the IModuleAction, and looks its icon up in the application resources once. On the
 * action's Refresh event it asks the owning CardViewModel to refresh its buttons. Its own Refresh
 * raises a change notification for every exposed property so that bindings re-read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Chartplanner.BackgroundTasks;
using Chartplanner.Modules;
using Chartplanner.UserControls.Icons;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.Cards
{
    /// <summary>
    /// Interaction logic for CardButton.xaml
    /// </summary>
    public partial class CardButton : UserControl
    {
        public CardButton()
        {
            InitializeComponent();
        }
    }

    class CardButtonViewModel : ObservableBase
    {
        private readonly CardViewModel _cardViewModel;
        private readonly IModuleAction _moduleAction;

        public CardButtonViewModel(IModuleAction moduleAction, CardViewModel cardViewModel)
        {
            _moduleAction = moduleAction;
            _cardViewModel = cardViewModel;
            // The icon is fetched once by IconName; a missing key gives null, and a resource of
            // another type makes the cast throw.
            IconResource = (IconResource) (Application.Current.Resources[_moduleAction.IconName]);
            // The action's Refresh event is forwarded to the owning card rather than handled here.
            _moduleAction.Refresh += OnModuleActionRefresh;
        }

        public bool IsVisible => _moduleAction.IsVisible;

        public string ToolTip => _moduleAction.ToolTip;

        public IconResource IconResource { get; }

        public Helper.Net.Enums.HealthStatus HealthStatus => _moduleAction.HealthStatus;

        public ITaskInfo TaskInfo => _moduleAction.TaskInfo;

        public bool CanExecute => _moduleAction.CanExecute;

        /// <summary>
        /// A new RelayCommand is built on every read, so raising Command in Refresh gives bindings
        /// a fresh command whose CanExecute reflects the action's current state.
        /// </summary>
        public ICommand Command => new RelayCommand(async _ => await _moduleAction.ExecuteActionAsync(), _ => _moduleAction.CanExecute);

        public void Refresh()
        {
            RaisePropertyChanged("IsVisible");
            RaisePropertyChanged("ToolTip");
            RaisePropertyChanged("IconResource");
            RaisePropertyChanged("HealthStatus");
            RaisePropertyChanged("TaskInfo");
            RaisePropertyChanged("CanExecute");
            RaisePropertyChanged("Command");
        }

        private void OnModuleActionRefresh(object sender, EventArgs e)
        {
            _cardViewModel.RefreshButtons();
        }
    }
}
