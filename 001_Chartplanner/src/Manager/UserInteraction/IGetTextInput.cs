/*
 * Contract that asks for text under a given title and label and returns a TextInputResult.
 */
namespace Chartplanner.Manager.UserInteraction
{
    public interface IGetTextInput
    {
        TextInputResult GetInput(string title, string label);
    }
}
