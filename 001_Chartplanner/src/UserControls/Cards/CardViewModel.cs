/*
 * Wraps one module for a card view. It reads the module's text, visibility, enabled and health
 * values on every access, and it builds one button view model per module action. The module's
 * Refresh event and each button's health changes become property-change notifications, so bound
 * views read the values again. RefreshButtons passes a refresh on to each button.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Chartplanner.Modules;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.Cards
{
    internal class CardViewModel : ObservableBase
    {
        private readonly IModule _module;

        public CardViewModel(IModule module)
        {
            _module = module;
            // The module now holds a reference to this view model through the handler for as long
            // as the subscription lasts.
            _module.Refresh += OnModuleRefresh;

            // The list is built once, here, so an action added to the module later gets no button.
            Buttons = _module.Actions.Select(a => new CardButtonViewModel(a, this)).ToList();
            foreach (CardButtonViewModel b in Buttons)
            {
                b.PropertyChanged += OnButton_PropertyChanged;
            }
        }

        public string Name => _module.Name;
        public string SubTitle => _module.SubTitle;
        public bool HasSubTitle => !string.IsNullOrWhiteSpace(SubTitle);
        public string Info => _module.Info;
        public string StatusText => _module.StatusText;
        public bool IsVisible => _module.IsVisible;
        public bool IsEnabled => _module.IsEnabled;
        public Helper.Net.Enums.HealthStatus HealthStatus => _module.HealthStatus;
        public ICollection<CardButtonViewModel> Buttons { get; }

        private void OnModuleRefresh(object sender, System.EventArgs e)
        {
            // Only these four names are raised on refresh, so a view bound to Name, SubTitle, Info
            // or IsEnabled does not update here.
            RaisePropertyChanged(nameof(StatusText));
            RaisePropertyChanged(nameof(HealthStatus));
            RaisePropertyChanged(nameof(Buttons));
            RaisePropertyChanged(nameof(IsVisible));
        }

        private void OnButton_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Of all button property changes, only a button's health change is passed on, as the
            // card's own HealthStatus.
            if (e.PropertyName == nameof(CardButtonViewModel.HealthStatus))
                RaisePropertyChanged(nameof(HealthStatus));
        }

        internal void RefreshButtons()
        {
            foreach (CardButtonViewModel b in Buttons)
            {
                b.Refresh();
            }
        }
    }
}
