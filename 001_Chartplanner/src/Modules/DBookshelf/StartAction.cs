/*
 * Launches the installed D-Bookshelf application by starting a process at the path held by the
 * shared software details. Because IsVisible simply mirrors CanExecute, the action is shown and
 * enabled only while the software is installed.
 */
using Chartplanner.Helper.Net.Enums;
using Chartplanner.License;
using Chartplanner.ExternalSoftware.LorlavikSoftware;
using System.Diagnostics;

namespace Chartplanner.Modules.DBookshelf
{
    internal class StartAction : ModuleAction
    {
        #region Fields

        private readonly ILorlavikSoftwareDetails _dBookshelfDetails;

        #endregion
        #region Constructors

        public StartAction(ILorlavikSoftwareDetails dBookshelfDetails) : base("ApplicationOpenIcon")
        {
            _dBookshelfDetails = dBookshelfDetails;
        }

        #endregion
        #region Properties

        public override string ToolTip
        {
            get
            {
                return "Start D-Bookshelf";
            }
        }

        public override bool CanExecute
        {
            get
            {
                return _dBookshelfDetails.IsInstalled;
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
            // Path is read each time the action runs, not captured at construction.
            Process.Start(_dBookshelfDetails.Path);
        }

        #endregion
    }
}
