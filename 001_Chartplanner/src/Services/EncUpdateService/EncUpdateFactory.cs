/*
 * Entry point to the ENC update factories. Each property access constructs a new Controllers or
 * Functions object, and nothing is kept here.
 */
using System.Diagnostics;

namespace Chartplanner.Services.EncUpdateService
{
    [DebuggerStepThrough]
    public class EncUpdateFactory
    {
        public Controllers Controllers
        {
            get
            {
                return new Controllers();
            }
        }

        internal Functions Functions
        {
            get { return new Functions(); }
        }
    }
}
