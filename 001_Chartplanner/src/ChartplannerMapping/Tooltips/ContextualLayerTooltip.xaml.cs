/*
 * Routes clicks on hyperlinks inside the tooltip's description viewer to an in-app browser dialog.
 * Before opening the dialog, the link's transformed address is requested once. If that request
 * fails, or an HTTP response has a status other than OK, the user gets a "Document not found"
 * notice and no browser is shown. Both the request and the browser use the same
 * TransformUri.Transform result of the link's original string.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Chartplanner.Mapping.Functions;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Windows;

namespace ChartplannerMapping.Tooltips
{
    public partial class ContextualLayerTooltip : UserControl
    {
        public ContextualLayerTooltip()
        {
            InitializeComponent();

            // Hyperlink.RequestNavigate is a routed event that bubbles up from links in the
            // viewer's content, so one handler on the viewer covers every link it shows, including
            // links added after construction.
            DescriptionViewer.AddHandler(System.Windows.Documents.Hyperlink
                                                .RequestNavigateEvent,
                                         new RequestNavigateEventHandler(
                                                                         RequestNavigate
                                                                        )
                                        );
        }

        public static void RequestNavigate(
            object sender, RequestNavigateEventArgs handleRequestNavigate)
        {
            var browserWindow = new BrowserWindow();

            try
            {
                using (WebResponse webResponse =
                    WebRequest.Create(TransformUri.Transform(handleRequestNavigate
                                                                 .Uri
                                                                 .OriginalString)
                                     )
                              .GetResponse())
                {
                    // GetResponse already throws WebException for error statuses; this check gives
                    // the same handling to any other HTTP status that is not OK. A response that
                    // is not an HttpWebResponse counts as found.
                    if (webResponse is HttpWebResponse response &&
                        response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new WebException();
                    }
                }
            }
            catch (WebException)
            {
                new UserInteractionFactory().InformUser.Inform(
                                                               new InformUserRequest
                                                               {
                                                                   Title =
                                                                       "Open link",
                                                                   Message =
                                                                       "Document not found"
                                                               }, null);
                return;
            }

            browserWindow.browser.Navigate(
                                           TransformUri.Transform(
                                                                  handleRequestNavigate
                                                                      .Uri
                                                                      .OriginalString
                                                                 )
                                          );
            // ShowDialog blocks until the user closes the browser window, so Close(true) only runs
            // after that.
            browserWindow.ShowDialog();
            browserWindow.Close(true);
        }
    }
}
