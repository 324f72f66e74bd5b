/*
 * IInformUser that discards every message without showing anything.
 */
using System.Windows;

namespace Chartplanner.Manager.UserInteraction
{
    internal class DontInformUser : IInformUser
    {
        public void Inform(InformUserRequest request, Window owner = null)
        {
        }
    }
}
