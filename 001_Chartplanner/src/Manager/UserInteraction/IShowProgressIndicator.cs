namespace Chartplanner.Manager.UserInteraction
{
    public interface IShowProgressIndicator
    {
        /// <summary>
        /// Shows the progress indicator.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <param name="showClose">if set to <c>true</c> [show close].</param>
        /// <param name="showCancel">if set to <c>true</c> [show cancel].</param>
        IProgressIndicator ShowDialog(string title, string message, int minimum = 0, int maximum = 100, bool showClose = true, bool showCancel = false);
    }
}
