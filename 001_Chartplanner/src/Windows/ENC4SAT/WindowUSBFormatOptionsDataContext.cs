/*
 * Lists the USB drives plugged in and the formats the subscription allows, and formats the chosen
 * drive through the format controller. The constructor fills both lists once and preselects their
 * first entries. The bound properties then hold the user's choice, and the format command passes
 * that choice to the controller and reports the outcome in Message, whether the call succeeds or
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Chartplanner.Helper.Utils.Formatter;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.FormatManager.Enums;
using Chartplanner.Manager.UsbManager;
using Chartplanner.Manager.UsbManager.Model;
using Chartplanner.WpfUtils;

namespace Chartplanner.Windows.ENC4SAT
{
    /// <summary>
    /// The USB sticks plugged in and the formats of the subscription (ENC or AVCS, and AIO);
    /// formatting gives the stick the volume label of the chosen format.
    /// </summary>
    internal class WindowUSBFormatOptionsDataContext : ObservableBase
    {
        private UsbDriveOption _selectedUsbDrive;
        private FormatEnum _selectedFormat;
        private string _message;

        public WindowUSBFormatOptionsDataContext(EncSubscriptionType subscriptionType)
        {
            // Drives are read only here, so a stick plugged in after the window opens does not
            // appear; with no stick the list is empty and the selection is null.
            UsbDrives = new UsbMangerFactory().StickFinder.GetUsbDrives().Select(d => new UsbDriveOption(d)).ToList();
            _selectedUsbDrive = UsbDrives.FirstOrDefault();

            // An AVCS subscription offers AVCS and AIO, any other type only ENC, so the list is
            // never empty and First always finds an element.
            Formats = subscriptionType == EncSubscriptionType.Avcs
                ? new List<FormatEnum> { FormatEnum.AVCS, FormatEnum.AIO }
                : new List<FormatEnum> { FormatEnum.ENC };
            _selectedFormat = Formats.First();
        }

        public List<UsbDriveOption> UsbDrives { get; }

        public List<FormatEnum> Formats { get; }

        public UsbDriveOption SelectedUsbDrive
        {
            get => _selectedUsbDrive;
            set { _selectedUsbDrive = value; RaisePropertyChanged(nameof(SelectedUsbDrive)); }
        }

        public FormatEnum SelectedFormat
        {
            get => _selectedFormat;
            set { _selectedFormat = value; RaisePropertyChanged(nameof(SelectedFormat)); }
        }

        public string Message
        {
            get => _message;
            private set { _message = value; RaisePropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// The command can run only while a drive is selected, so Format reads SelectedUsbDrive
        /// without a null check.
        /// </summary>
        public ICommand FormatCommand => new RelayCommand(_ => Format(), _ => SelectedUsbDrive != null);

        private void Format()
        {
            try
            {
                new FormatMediaFactory().Controller.FormatUsbStickController.Format(SelectedFormat, SelectedUsbDrive.Drive);
                Message = $"{SelectedUsbDrive.DisplayName} is formatted for {SelectedFormat}.";
            }
            catch (Exception ex)
            {
                // A failure is shown to the user as the exception's message and does not propagate
                // further.
                Message = ex.Message;
            }
        }

        internal class UsbDriveOption
        {
            public UsbDriveOption(UsbDriveInfo drive)
            {
                Drive = drive;
            }

            public UsbDriveInfo Drive { get; }

            public string DisplayName => $"{Drive.Name} {Drive.VolumeLabel} ({Drive.TotalSizeGB} GB)";
        }
    }
}
