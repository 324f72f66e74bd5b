/*
 * View model behind the order window: it lists the publications in the cart, preloads validity
 * choices from vessel settings, decides whether ordering is allowed and reports the final choices.
 * Sending runs as a chain: a send command opens a task selection dialog, whose
 * UpdateMethodSelected event calls SelectedOrderSendMethodIs, which turns the selected indexes
 * into validity codes and raises OrderOptionsSelected. The fleet manager address is kept in global
 * settings while RememberFleetManagerEmail is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Chartplanner.Manager;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.DofManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.WpfUtils;
using Chartplanner.Windows.TaskSelection.TaskSelectionWindows;
using Chartplanner.Helper.Net;

namespace Chartplanner.Services.OrderService
{
    public class OrderWindowDataContext : ObservableBase
    {
        public event EventHandler<OrderOptionsSelectedEventArgs> OrderOptionsSelected;
        /// <summary>
        /// Count of publications per type name, built in the Publications setter and read by the
        /// three NumberOf properties.
        /// </summary>
        private Dictionary<string, int> _noChartsPerType;

        /// <summary>
        /// The list passed in, kept as is; Publications holds a separate ObservableCollection copy,
        /// so removing from the cart leaves this list intact and the difference is what
        /// SyncPublications reports.
        /// </summary>
        private readonly List<Publication> _workingSetCopy;

        public OrderWindowDataContext(List<Publication> publications)
        {
            // Must be set before InitializeSelectedIndexes, whose branch without a loaded DOF file
            // scans Publications for expiring permits.
            Publications = new ObservableCollection<Publication>(publications);
            _workingSetCopy = publications;
            InitializeSelectedIndexes();
            Orderreference = VesselSettingsManager.GetSetting(v => v.OrderReference);

            CannotOrderMessage = new EncCatalogTypeFactory().EncCatalogType.IsAvcs
                ? "Only ARCS/AVCS/ADP/eBook can be ordered!"
                : "Only ARCS/ENC/ADP/e-NP/eBook can be ordered!";
            // True only when every publication has one of the listed type names; an empty cart
            // also gives true, since Any finds nothing.
            CanOrderBasedOnSelectedPublicationTypes = !Publications.Any(p => p.Type.Name != "ENC" && p.Type.Name != "ARCS" && p.Type.Name != "AVCS" && p.Type.Name != "ADP" && p.Type.Name != "eNP" && p.Type.Name != "eBook");
            ShowEncOption = Publications.Any(p => p.Type.Name == "ENC");
            ShowArcsOption = Publications.Any(p => p.Type.Name == "ARCS");
            ShowAdpOption = Publications.Any(p => p.Type.Name == "ADP");

            // The fields are written directly rather than through the properties, so building the
            // view model saves nothing to global settings; this body runs after the field
            // initializer, so the stored address wins.
            _fleetManagerEmail = GlobalSettingsManager.GetSetting(x => x.FleetManagerEmail);
            _rememberFleetManagerEmail = !string.IsNullOrWhiteSpace(_fleetManagerEmail);
        }

        public static event EventHandler<List<Publication>> SyncPublicationList;

        private string _fleetManagerEmail = string.Empty;


        public double ScaleToWorkingAreaHeight { get; set; }

        public string CannotOrderMessage { get; private set; }

        public bool CanOrderBasedOnSelectedPublicationTypes { get; set; }

        public bool ShowEncOption { get; set; }
        public bool ShowArcsOption { get; set; }
        public bool ShowAdpOption { get; set; }

        public bool IsImpersonationActive => Chartplanner.License.LicenseFactory.Manager.IsImpersonationActive;

        public int EncOptionSelectedIndex { get; set; }
        public int AdpOptionSelectedIndex { get; set; }
        public int ArcsOptionSelectedIndex { get; set; }

        public string NumberOfEncSelected
        {
            get { return GetNumberOfChartsPerType("ENC") + " selected"; }
        }

        public string NumberOfArcsSelected
        {
            get { return GetNumberOfChartsPerType("ARCS") + " selected"; }
        }

        public string NumberOfAdpSelected
        {
            get { return GetNumberOfChartsPerType("ADP") + " selected"; }
        }

        public string Orderreference { get; set; }

        	/// <summary>
        	/// A changed value is saved to global settings right away while
        	/// RememberFleetManagerEmail is on; an equal value is ignored and raises no change
        	/// notification.
        	/// </summary>
        	public string FleetManagerEmail
		{
			get { return _fleetManagerEmail; }
            set
            {
                if (_fleetManagerEmail == value) return;

                _fleetManagerEmail = value;
                if (RememberFleetManagerEmail)
                {
                    GlobalSettingsManager.SaveSetting(x => { x.FleetManagerEmail = FleetManagerEmail; });
                }

                RaisePropertyChanged(nameof(FleetManagerEmail));
            }
        }

        private bool _rememberFleetManagerEmail;
        /// <summary>
        /// Turning it on saves the current address; turning it off stores an empty address, so the
        /// next window starts with remembering off.
        /// </summary>
        public bool RememberFleetManagerEmail
        {
            get { return _rememberFleetManagerEmail; }
            set
            {
                if (_rememberFleetManagerEmail == value) return;

                _rememberFleetManagerEmail = value;

                if(RememberFleetManagerEmail)
                {
                    GlobalSettingsManager.SaveSetting(x => { x.FleetManagerEmail = FleetManagerEmail; });
                }
                else
                {
                    GlobalSettingsManager.SaveSetting(x => { x.FleetManagerEmail = string.Empty; });
                }
            }
        }

        public OrderType SelectedOrderType { get; set; }

        public ObservableCollection<Publication> Publications
        {
            get { return _publications; }
            // Groups by type name: three ENC publications and one ARCS give ENC 3 and ARCS 1, and
            // a type absent from the cart has no key.
            set
            {
                if (_publications == value)
                    return;

                _publications = value;

                _noChartsPerType = _publications.GroupBy(x => x.Type.Name).ToDictionary(w => w.Key, w => w.Count());
            }
        }

        public ICommand SendAsOrderCommand
        {
            // Both send commands share CanOrder for enablement and differ only in the order type
            // passed to SendAs.
            get { return new RelayCommand(_ => SendAs(OrderType.Order), _ => CanOrder()); }
        }

        public ICommand SendAsQuoteCommand
        {
            get { return new RelayCommand(_ => SendAs(OrderType.Quotation), _ => CanOrder()); }
        }


        public ICommand RemoveItemFromShoppingCart
        {
            get { return new RelayCommand(publication => Publications.Remove(publication as Publication)); }
        }

        public void SyncPublications()
        {
            //Return if no charts are removed
            if (_workingSetCopy.Except(Publications).Any() == false) return;

            // Static event, so a listener subscribed once receives removals from every instance.
            SyncPublicationList?.Invoke(this, _workingSetCopy.Except(Publications).ToList());
        }

        /// <summary>
        /// Maps stored vessel settings onto the option indexes that SelectedOrderSendMethodIs later
        /// turns back into codes. For ENC, a period of 3 selects index 0, 6 selects 1 and any other
        /// value, such as 12, selects 2.
        /// </summary>
        private void InitializeSelectedIndexes()
        {
            //**************************** ENC
            var encSetting = VesselSettingsManager.GetSetting(v => v.EncOrderPeriod);
            switch (encSetting)
            {
                case 3:
                    EncOptionSelectedIndex = 0;
                    break;
                case 6:
                    EncOptionSelectedIndex = 1;
                    break;
                default:
                    EncOptionSelectedIndex = 2;
                    break;
            }

            //****************** ARCS
            if (!string.IsNullOrEmpty(ReadDofFile.MostRecentLoadedDofFile))
            {
                ArcsOptionSelectedIndex = VesselSettingsManager.GetSetting(v => v.ArcsOrderTypeIsRenewal) ? 1 : 0;
                AdpOptionSelectedIndex = VesselSettingsManager.GetSetting(v => v.AdpOrderTypeIsRenewal) ? 1 : 0;
            }
            else // order complete - only enable renewal tab if at least a single arcs permit is about to expire in a month.
            {
                // A publication without a permit compares as false through the lifted comparison,
                // so it never selects index 1; an ADP permit expiring in two weeks does.
                AdpOptionSelectedIndex = Publications.Any(p => p.Type.Name == "ADP" &&
                                                               p.Permit?.ExpireDate < DateTime.Now.AddMonths(1))
                    ? 1
                    : 0;

                ArcsOptionSelectedIndex = Publications.Any(p => p.Type.Name == "ARCS" &&
                                                                p.Permit?.ExpireDate < DateTime.Now.AddMonths(1))
                    ? 1
                    : 0;
            }
        }

        private ObservableCollection<Publication> _publications;

        private bool CanOrder()
        {
            // Needs at least one publication, and while impersonation is active also a valid fleet
            // manager address.
            return Publications.Any() && ((!IsImpersonationActive) || HasValidEmail());
        }

        private bool HasValidEmail()
        {
            // Accepts any address with at least one @ and no empty part: "a@b" and "a@b@c" pass,
            // while "a@" and "ab" fail.
            var splittedMail = FleetManagerEmail.Split('@');
            if (splittedMail.Length > 1)
            {
                return splittedMail.All(p => p.Length > 0);
            }

            return false;
        }

        private void SendAs(OrderType orderType)
        {
            // Recorded first so the options event raised later from the dialog carries it.
            SelectedOrderType = orderType;
            var wnd = new OrderTaskSelection(orderType);
            wnd.UpdateMethodSelected +=
                (sender, e) => SelectedOrderSendMethodIs(e.SelectedUpdateMethod);
            wnd.ShowDialog();
        }

        private int GetNumberOfChartsPerType(string type)
        {
            // Gives 0 for a type with no publications in the cart.
            return _noChartsPerType.ContainsKey(type) ? _noChartsPerType[type] : 0;
        }

        private void SelectedOrderSendMethodIs(CommunicationOption updateMethod)
        {
            // Reverses InitializeSelectedIndexes: ENC index 0 gives "3", 1 gives "6" and anything
            // else "12"; for ARCS and ADP index 0 gives "0" and any other index "1".
            var encValidity = EncOptionSelectedIndex == 0 ? "3" : (EncOptionSelectedIndex == 1) ? "6" : "12";
            var arcsValidity = ArcsOptionSelectedIndex == 0 ? "0" : "1";
            var adpValidity = AdpOptionSelectedIndex == 0 ? "0" : "1";
            // The address is passed on only while impersonation is active, otherwise an empty
            // string.
            var email = License.LicenseFactory.Manager.IsImpersonationActive ? FleetManagerEmail : string.Empty;

            var sendDirectlyToShip = false;

            // Only for this ShipId with impersonation active is the user asked about sending
            // directly to the ship; dismissing the question leaves the flag false.
            if (License.LicenseFactory.Manager.OwnLicense.ShipId == 4043 &&
                License.LicenseFactory.Manager.IsImpersonationActive)
            {
                var question = new SendReplyMailDirectlyQuestion();

                if (question.ShowDialog() == true)
                {
                    sendDirectlyToShip = question.SendDirectlyToShip;
                }
            }
            // ToList gives the receiver a plain list that later cart edits do not change.
            OrderOptionsSelected?.Invoke(this,
                new OrderOptionsSelectedEventArgs
                {
                    SelectedUpdateMethod = updateMethod,
                    Orderreference = Orderreference,
                    FleetManagerEmail = email,
                    OrderType = SelectedOrderType,
                    Publications = Publications.ToList(),
                    EncValidity = encValidity,
                    AdpValidity = adpValidity,
                    ArcsValidity = arcsValidity,
                    SendDirectlyToShip = sendDirectlyToShip
                });
        }
    }
}
