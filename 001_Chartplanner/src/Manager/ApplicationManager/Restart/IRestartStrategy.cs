/*
 * A one-method strategy that restarts the application.
 */
namespace Chartplanner.Manager.ApplicationManager.Restart
{
    public interface IRestartStrategy
    {
        void Restart();
    }
}
