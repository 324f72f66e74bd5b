/*
 * Resolves a link, mapping root-relative paths into local storage, and checks it with a
 * WebRequest. If the check fails, the user is told and no window opens. Otherwise the link opens
 * in a modal browser window.
 */
using Chartplanner.Storage;
using System;
using System.Net;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Windows;

namespace Chartplanner.Mapping.Functions
{
	internal static class ShowHtml
	{
		internal static void Show(string uri)
		{
			uri = TransformUri.Transform(uri).OriginalString;

			try
			{
				// The response is only checked and then disposed. A non-HTTP response, such as one
				// for a file URI, is not an HttpWebResponse and passes the check.
				using (var response = WebRequest.Create(uri).GetResponse())
				{
					var webHttpResponse = response as HttpWebResponse;
					if (webHttpResponse != null && webHttpResponse.StatusCode != HttpStatusCode.OK)
					{
						// A non-OK HTTP status is turned into a WebException so it shares the
						// message path with failures thrown by GetResponse itself. Other exception
						// types are not caught.
						throw new WebException();
					}
				}

			}
			catch (WebException)
			{
				string title = string.Empty;
				string message = string.Empty;
				var userInteractionFactory = new UserInteractionFactory();
				var informUser = userInteractionFactory.InformUser;
				// Links containing "weekly.xml" get the weekly NtM message; all others get the
				// generic not-found message.
				if (!uri.Contains("weekly.xml"))
				{
					title = "Open link";
					message = "Document not found.";

				}
				else
				{
					title = "Open link";
					message = "NtM week not loaded. Check if the NtM week is available in the NtM tab.";
				}

				var informUserRequest = new InformUserRequest()
				{
					Title = title,
					Message = message
				};
				informUser.Inform(informUserRequest);
				return;
			}

			var window = new BrowserWindow();
			window.browser.Navigate(uri);
			// ShowDialog blocks until the window is closed.
			window.ShowDialog();
			// A plain close only hides the browser window.
			window.Close(true);
		}
	}
}
