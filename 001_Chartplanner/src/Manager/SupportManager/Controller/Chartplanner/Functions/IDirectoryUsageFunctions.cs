/*
 * Contract that returns the storage path, the installation directory and the user settings path,
 * each as a string.
 */
namespace Chartplanner.Manager.SupportManager.Controller.Chartplanner.Functions
{
    public interface IDirectoryUsageFunctions
    {
        string GetStoragePath();

        string GetInstallationDir();

        string GetUserSettingsPath();
    }
}
