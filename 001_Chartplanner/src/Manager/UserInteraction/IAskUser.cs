using System;
using System.Collections.Generic;

namespace Chartplanner.Manager.UserInteraction
{
    /// <summary>
    /// Show stands for the extra button, which appears only when displayShow is true.
    /// </summary>
    public enum DialogResultEnum
    {
        Show,
        Yes,
        No,
        Cancel
    }

    public interface IAskUser
    {
        /// <summary>
        /// Cancel and Show can only be returned when their buttons are shown.
        /// </summary>
        DialogResultEnum Question(string title, string question, bool showCancel = false, bool displayShow = false);

        /// <summary>
        /// Each key is a button label, and its action runs when that button is chosen.
        /// </summary>
        void ShowDynamicQuestion(string title, string message, IDictionary<string, Action> choices);

        /// <summary>
        /// Ask question which window automatically closes after some time
        /// </summary>
        /// <param name="time">how long window will stay open before automatically closing</param>
        /// <param name="answerWhenLimited">what answer will be returned when time passes before user answers</param>
        /// <param name="title">the title of the window</param>
        /// <param name="question">the question text</param>
        /// <param name="showCancel">whether cancel button should be displayed</param>
        /// <param name="displayShow">whether show button should be displayed</param>
        DialogResultEnum QuestionForLimitedTime(TimeSpan time, DialogResultEnum answerWhenLimited, string title, string question, bool showCancel = false, bool displayShow = false);
    }
}
