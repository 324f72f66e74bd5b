/*
 * Asks how an order or a quotation should be sent, online, by email or as a file, and reports the
 * choice through UpdateMethodSelected before closing. The title and icon switch on whether the
 * order type is Quotation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Services.OrderService;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Windows.TaskSelection.TaskSelectionWindows
{
    internal class OrderTaskSelection : BaseTaskSelection
    {
        private readonly OrderType _orderType;

        public event EventHandler<UpdateMethodEventArgs> UpdateMethodSelected;

        public OrderTaskSelection(OrderType orderType)
        {
            _orderType = orderType;
        }

        protected override string Title => _orderType != OrderType.Quotation ? "Order" : "Quotation";
        protected override string IconName => _orderType != OrderType.Quotation ? "ShoppingCartIcon" : "InventoryIcon";

        /// <summary>
        /// While impersonation is active the API key is taken from the user's own licence, not the
        /// impersonated one; the Online button is enabled only when a key is present.
        /// </summary>
        private bool HasApiKey => LicenseFactory.Manager.IsImpersonationActive ? LicenseFactory.Manager.OwnLicense.HasApiKey : LicenseFactory.Manager.CurrentLicense.HasApiKey;
      

        protected override ICollection<TaskButtonDataContext> GetButtons(Window window)
        {
            return new List<TaskButtonDataContext>
            {
                new TaskButtonDataContext("Online", "LanguageIcon", null, () => SelectUpdateMethod(CommunicationOption.Online), HasApiKey),
                new TaskButtonDataContext("Email", "MessageIcon", null, () => SelectUpdateMethod(CommunicationOption.Email), true),
                new TaskButtonDataContext("Save To File", "SaveIcon", null, () => SelectUpdateMethod(CommunicationOption.File)),
            };
        }

        private void SelectUpdateMethod(CommunicationOption communicationOption)
        {
            // Subscribers run while this dialog is still open; Close then reactivates its owner
            // and closes it.
            UpdateMethodSelected?.Invoke(this, new UpdateMethodEventArgs(communicationOption));
            Close();
        }
    }

    /// <summary>
    /// Carries the communication option picked in the order dialog.
    /// </summary>
    public class UpdateMethodEventArgs : EventArgs
    {
        public UpdateMethodEventArgs(CommunicationOption selectedUpdateMethod)
        {
            SelectedUpdateMethod = selectedUpdateMethod;
        }

        public CommunicationOption SelectedUpdateMethod { get; set; }
    }
}
