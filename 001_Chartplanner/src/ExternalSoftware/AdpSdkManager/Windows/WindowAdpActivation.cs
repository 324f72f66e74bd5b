/*
 * Defines the ADP activation window and a data context that exposes manual and online activation
 * as commands. Each command runs its activation callback first and then a shared follow-up
 * callback. Online activation is enabled only while the application license is active.
 */
using System;
using System.Windows.Input;
using Chartplanner.License;
using Chartplanner.Windows;
using Chartplanner.WpfUtils;

namespace Chartplanner.ExternalSoftware.AdpSdkManager.Windows
{
    public partial class WindowAdpActivation : WindowBase
    {
        public WindowAdpActivation()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Holds the three callbacks; the window does not assign it as its DataContext, so the caller
    /// must.
    /// </summary>
    public class WindowAdpActivationDataContext
    {
        private readonly Action _postAction;
        private readonly Action _manualActivation;
        private readonly Action _onlineActivation;

        public WindowAdpActivationDataContext(Action manualAction, Action onlineAction, Action postAction)
        {
            _manualActivation = manualAction;
            _onlineActivation = onlineAction;
            _postAction = postAction;
        }

        public ICommand ActivateManuallyCommand
        {
            get
            {
                // Every read of the property creates a new command; the follow-up runs only if the
                // activation callback returns without throwing.
                return new RelayCommand(
                    _ =>
                    {
                        _manualActivation();
                        _postAction();
                    });
            }
        }

        public ICommand ActivateOnlineCommand
        {
            get
            {
                // The CanExecute check reads the license state whenever the UI queries it, so the
                // button follows license changes.
                return new RelayCommand(
                    _ =>
                    {
                        _onlineActivation();
                        _postAction();
                    },
                    _ => { return LicenseFactory.Manager.IsLicensed; });
            }
        }

    }
}
