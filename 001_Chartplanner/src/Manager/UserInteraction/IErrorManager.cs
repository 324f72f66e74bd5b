/*
 * Contract for showing an error, either from a message, details and stack trace or from an
 * exception.
 */
using System;

namespace Chartplanner.Manager.UserInteraction
{
    public interface IErrorManager
    {
        void Show(string message, string details, string stackTrace);

        void Show(string message, Exception ex);

        void Show(Exception ex);
    }
}
