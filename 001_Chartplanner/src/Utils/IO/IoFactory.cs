/*
 * Entry point for IO helpers, where each property read returns a new Controller or Functions
 * object. Controller serves a save dialog controller and an open dialog controller through
 * BaseFactory.ServeInstance; Functions declares nothing of its own. DebuggerStepThrough makes the
 * debugger step over these members.
 */
using System.Diagnostics;
using System.Windows;

namespace Chartplanner.Utils.IO
{
    [DebuggerStepThrough]
    public class IoFactory
    {
        public Controller Controller
        {
            get
            {
                return new Controller();
            }
        }

        internal Functions Functions 
        {
            get
            {
                return new Functions();
            }
        }
    }

    #region Controller

    [DebuggerStepThrough]
    public class Controller : Helper.Utils.BaseFactory
    {
        public ISaveFileDialogCtrl SaveFileDialogCtrl
        {
            get
            {
                return ServeInstance<ISaveFileDialogCtrl>(() => new SaveFileDialogController());
            }
        }

        public Helper.Utils.IOpenFileDialogController OpenFileDialogController
        {
            get
            {
                return ServeInstance<Helper.Utils.IOpenFileDialogController>(() => new Helper.Utils.OpenFileDialogController());
            }
        }

    }
    #endregion

    #region Functions

    [DebuggerStepThrough]
    internal class Functions : Helper.Utils.BaseFactory
    {
    }

    #endregion
}
