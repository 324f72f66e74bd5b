/*
 * Shows error dialogs, logging each error first and then opening a modal error window on the UI
 * thread. The exception overloads turn the exception into its messages and its full text before
 * using the common string overload.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.Manager.UserInteraction
{
    internal class ErrorManager : IErrorManager
    {
        public void Show(Exception ex)
        {
            Show(ex.Message, ex.ExceptionMessagesToString(), ex.ExceptionToString());
        }

        public void Show(string message, string details, string exceptionStackTrace)
        {
            // With no application or dispatcher available, the dialog is shown directly on the
            // calling thread.
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                DoShow(message, details, exceptionStackTrace);
            }
            else
            {
                // Invoke waits, so the caller is blocked until the error window closes.
                Application.Current.Dispatcher.Invoke(() => { DoShow(message, details, exceptionStackTrace); });
            }
        }

        public void Show(string message, Exception ex)
        {
            Show(message, ex.ExceptionMessagesToString(), ex.ExceptionToString());
        }

        /// <summary>
        /// The stack trace goes only into the log. The window shows just the message and the
        /// details.
        /// </summary>
        private static void DoShow(string message, string details, string exceptionStackTrace = null)
        {
            // A failure to log is swallowed so that the dialog is still shown.
            try
            {
                new LoggingFactory().Controller.CpLogger.Log("ErrorManager shows: " + message + Environment.NewLine +
                                                             details + Environment.NewLine + exceptionStackTrace);
            }
            catch (Exception)
            {
            }

            // The cursor is saved before it is cleared and restored in finally, even when the
            // window fails to open.
            var cursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = null;
                var wError = new WindowError
                {
                    Message = message,
                    Details = details
                };
                wError.ShowDialog();
            }
            catch (Exception ex)
            {
                new LoggingFactory().Controller.CpLogger.Log("ErrorManager could not show because of: " +
                                                             ex.ExceptionToString());
            }
            finally
            {
                Mouse.OverrideCursor = cursor;
            }
        }
    }
}
