/*
 * Exposes the ENC update manager by passing BaseFactory.ServeInstance a lambda that constructs
 * EncUpdateManager; DebuggerStepThrough makes the debugger step over it.
 */
using System.Diagnostics;
using Chartplanner.Helper.Utils;
using Chartplanner.Services.EncUpdateService.Controller;

namespace Chartplanner.Services.EncUpdateService
{
    [DebuggerStepThrough]
    public class Controllers : BaseFactory
    {
        public IEncUpdateManager EncUpdateManager
        {
            get
            {
                return ServeInstance(() => new EncUpdateManager());
            }
        }
    }
}
