/*
 * Outcome of a text prompt: whether the user confirmed and the text entered.
 */
namespace Chartplanner.Manager.UserInteraction
{
    public class TextInputResult
    {
        public bool Confirmed { get; set; }

        public string Value { get; set; }
    }
}
