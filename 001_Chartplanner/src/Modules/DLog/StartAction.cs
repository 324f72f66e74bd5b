/*
 * Launches the installed D-Log application from the program path of the shared software details.
 * IsVisible mirrors CanExecute, so the action appears only while D-Log is installed.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.DLogSoftware;
using System.Diagnostics;

namespace Chartplanner.Modules.DLog
{
    internal class StartAction : ModuleAction
    {
        #region Fields

        private readonly IDlogSoftwareDetails _dlogSoftwareDetails;

        #endregion
        #region Constructors

        public StartAction(IDlogSoftwareDetails dlogSoftwareDetails) : base("ApplicationOpenIcon")
        {
            _dlogSoftwareDetails = dlogSoftwareDetails;
        }

        #endregion
        #region Properties

        public override string ToolTip
        {
            get
            {
                return "Start D-Log";
            }
        }

        public override bool CanExecute
        {
            get
            {
                return _dlogSoftwareDetails.IsInstalled;
            }
        }

        public override bool IsVisible
        {
            get
            {
                return this.CanExecute;
            }
        }
        
        #endregion
        #region Methods

        protected override void Execute()
        {
            // Reads ProgramPath at run time, whereas the D-Bookshelf start action reads Path.
            Process.Start(_dlogSoftwareDetails.ProgramPath);
        }

        #endregion
    }
}
