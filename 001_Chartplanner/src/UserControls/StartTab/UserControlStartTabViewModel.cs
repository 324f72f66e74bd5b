using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Modules;
using Chartplanner.UserControls.Cards;
using Chartplanner.UserControls.Menus;
using Chartplanner.WpfUtils;

namespace Chartplanner.UserControls.StartTab
{
    /// <summary>
    /// The start tab: one card per module, split into the services the licence enables and the
    /// others, the start menu, and the warning about modules that expire soon.
    /// </summary>
    internal class UserControlStartTabViewModel : ObservableBase
    {
        private bool _expiryWarningShown;

        public UserControlStartTabViewModel(IMainModel mainModel)
        {
            StartTabMenuViewModel = new StartTabMenuViewModel(mainModel);
            ActiveServicesPanelDataContext = new ActiveServicesPanelDataContext(mainModel);
            Cards = ModulesManager.GetModules(mainModel).Select(m => new CardViewModel(m)).ToList();
            foreach (CardViewModel card in Cards)
            {
                card.PropertyChanged += OnCardPropertyChanged;
            }
        }

        public StartTabMenuViewModel StartTabMenuViewModel { get; }

        public ActiveServicesPanelDataContext ActiveServicesPanelDataContext { get; }

        public ICollection<CardViewModel> Cards { get; }

        public IEnumerable<CardViewModel> ActiveCards => Cards.Where(c => c.IsEnabled).ToList();

        public IEnumerable<CardViewModel> InActiveCards => Cards.Where(c => !c.IsEnabled).ToList();

        /// <summary>
        /// Tells the user once per run which licensed modules expire within a month.
        /// </summary>
        public void WarnIfModulesExpireSoon()
        {
            string expiringModules = LicenseFactory.Manager.CurrentLicense.ExpiringModulesInfo;
            if (_expiryWarningShown || string.IsNullOrEmpty(expiringModules))
            {
                return;
            }

            _expiryWarningShown = true;
            new UserInteractionFactory().InformUser.Inform(new InformUserRequest
            {
                Title = "Modules expire soon",
                Message = "The licence of these modules expires soon: " + expiringModules
            });
        }

        /// <summary>
        /// A module refresh (e.g. after a new licence) can move its card between the panels.
        /// </summary>
        private void OnCardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(CardViewModel.IsVisible))
            {
                return;
            }

            RaisePropertyChanged(nameof(ActiveCards));
            RaisePropertyChanged(nameof(InActiveCards));
        }
    }
}
