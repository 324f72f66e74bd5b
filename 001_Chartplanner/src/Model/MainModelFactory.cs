/*
 * Hands out the shared main model; GetInstance creates one MainModel on first use and returns it
 * afterwards.
 */
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;

namespace Chartplanner.Model
{
    public class MainModelFactory : BaseFactory
    {
        private static MainModel _instance;

        public IMainModel MainModel
        {
            get
            {
                return ServeInstance<IMainModel>(() => GetInstance());
            }
        }

        private static MainModel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MainModel();
            }

            return _instance;
        }
    }
}
