namespace Chartplanner.Model
{
    using Chartplanner.Helper.Utils;

    /// <summary>
    /// Creates an instance of the <see cref="IDataManager"/>
    /// </summary>
    public class DataManagerFactory : BaseFactory
    {
        /// <summary>
        /// Gets the <see cref="IDataManager"/>
        /// </summary>
        public IDataManager DataManager
        {
            get
            {
                // The lambda only says how to create a DataManager. Whether it runs on every get
                // is left to ServeInstance.
                return ServeInstance<IDataManager>(() =>
                {
                    return new DataManager();
                });
            }
        }
    }
}
