/*
 * Contract that shows an InformUserRequest, optionally over an owner Window, which defaults to
 * null.
 */
using System.Windows;

namespace Chartplanner.Manager.UserInteraction
{
    public interface IInformUser
    {
        void Inform(InformUserRequest request, Window owner = null);
    }
}
