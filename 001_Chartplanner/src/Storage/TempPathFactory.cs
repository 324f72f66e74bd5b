/*
 * Serves the temp path controller through BaseFactory.ServeInstance, passing a lambda that builds
 * a TempPathController.
 */
namespace Chartplanner.Storage
{
    public class TempPathFactory : Helper.Utils.BaseFactory
    {
        public ITempPathController TempPathController
        {
            get
            {
                return ServeInstance<ITempPathController>(() => new TempPathController());
            }
        }
    }
}
