/*
 * Handle to a progress dialog. Its title, message, range and progress value are read-only here and
 * change only through the Set methods and ProgressIncrement, whose step is 1 when no value is
 * given. Cancel and Close sit beside the OnCancel and OnClose events, and the ShowCancel and
 * ShowClose flags can be set directly.
 */
using System;
using Chartplanner.BackgroundTasks;

namespace Chartplanner.Manager.UserInteraction
{
    public interface IProgressIndicator
    {
        bool CanClose { get; }
        int Maximum { get; }
        string Message { get; }
        int Minimum { get; }
        int Progressed { get; }
        bool ShowCancel { get; set; }
        bool ShowClose { get; set; }
        string Title { get; }

        event EventHandler OnCancel;

        void Cancel();

        event EventHandler OnClose;

        void Close();

        void SetCanCancel(bool canCancel);

        void SetCanClose(bool canClose);

        void SetMaximum(int maximum);

        void SetMessage(string message);

        void SetMinumum(int minimum);

        void SetProgressed(int progressed);

        void ProgressIncrement(int increment = 1);
    }
}
