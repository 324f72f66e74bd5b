/*
 * Shows blocking WPF dialogs that ask the user a question and return the answer. Each dialog is
 * run through the application dispatcher, so callers on any thread wait until it closes. While a
 * dialog is open, any override cursor is cleared so the normal pointer appears, and it is restored
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Chartplanner.Manager.UserInteraction
{
    public class AskUser : IAskUser
    {
        public DialogResultEnum Question(string title, string question, bool showCancel = false,
            bool displayShow = false)
        {
            WindowQuestion questionWindow = null;
            // Invoke blocks until ShowDialog returns, so questionWindow is assigned and closed
            // before its Result is read.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
                questionWindow = new WindowQuestion(title, question, showCancel, displayShow);
                questionWindow.ShowDialog();
                Mouse.OverrideCursor = cursor;
            });
            return questionWindow.Result;
        }

        public void ShowDynamicQuestion(string title, string message, IDictionary<string, Action> choices)
        {
            // Each dictionary key becomes a button caption and its value becomes the action that
            // button runs. The window closes when any button is clicked.
            var buttons = choices.Select(x => new DynamicQuestionButton(x.Key, x.Value)).ToList();
            var viewModel = new DynamicQuestionViewModel(message, buttons);
            var window = new WindowDynamicQuestion(title, viewModel);
            Application.Current.Dispatcher.Invoke<bool?>(window.ShowDialog);
        }

        public DialogResultEnum QuestionForLimitedTime(TimeSpan time, DialogResultEnum answereWhenLimited, string title,
            string question,
            bool showCancel = false, bool displayShow = false)
        {
            WindowQuestion questionWindow = null;
            // The timer fires once the given time has passed.
            var timer = new System.Timers.Timer(time.TotalMilliseconds);
            timer.Elapsed += delegate(object a, System.Timers.ElapsedEventArgs b)
            {
                // Disabling the timer stops it from firing again. If it fires before the window
                // exists, nothing is closed.
                timer.Enabled = false;
                if (questionWindow != null)
                    Application.Current.Dispatcher.Invoke(() => { questionWindow.Close(); });
            };
            timer.Enabled = true;
            timer.Start();

            Application.Current.Dispatcher.Invoke(delegate
            {
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
                // The result is preset to the fallback answer, so a window closed by the timer
                // returns that answer. For example, with 30 seconds and No, leaving the dialog
                // untouched for 30 seconds returns No.
                questionWindow = new WindowQuestion(title, question, showCancel, displayShow)
                {
                    Result = answereWhenLimited
                };
                questionWindow.ShowDialog();
                Mouse.OverrideCursor = cursor;
            });
            // The dialog has closed at this point, so stopping the timer keeps it from firing
            // later against a closed window.
            timer.Stop();
            return questionWindow.Result;
        }
    }
}
