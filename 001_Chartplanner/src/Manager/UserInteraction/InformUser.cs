/*
 * Shows an informational message window built from a request's title, message and details,
 * optionally owned by a given window.
 */
using System.Windows;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Windows;
using Application = System.Windows.Application;

namespace Chartplanner.Manager.UserInteraction
{
    public class InformUser : IInformUser
    {
        public void Inform(InformUserRequest request, Window owner = null)
        {
            // The request is checked before any UI work starts.
            Check.Argument.IsNotValidObject(request, nameof(request));
            // With no application or dispatcher, nothing is shown and the call returns silently.
            // Otherwise it blocks until the dialog closes.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                var dialog = new WindowMessage(request.Title, request.Message, request.Details, owner);
                dialog.ShowDialog();
            });
        }
    }
}
