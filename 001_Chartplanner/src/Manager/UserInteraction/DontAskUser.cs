/*
 * Non-interactive IAskUser that opens no window and answers every yes/no question with Yes at
 * once.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.Manager.UserInteraction
{
    public class DontAskUser : IAskUser
    {
        public DialogResultEnum Question(string title, string question, bool showCancel = false,
            bool displayShow = false)
        {
            return DialogResultEnum.Yes;
        }

        /// <summary>
        /// None of the supplied choice actions is run.
        /// </summary>
        public void ShowDynamicQuestion(string title, string message, IDictionary<string, Action> choices)
        {
        }

        public DialogResultEnum QuestionForLimitedTime(TimeSpan time, DialogResultEnum answereWhenLimited, string title,
            string question, bool showCancel = false, bool displayShow = false)
        {
            return DialogResultEnum.Yes;
        }
    }
}
