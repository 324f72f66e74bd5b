using Chartplanner.Helper.Utils;

namespace Dalmefen.Shared.Net.DateTimeHelpers
{
    /// <summary>
    /// Supplies the local system clock.
    /// </summary>
    public class SystemDateTimeProvider : IDateTimeProvider
    {
        public System.DateTime Now => System.DateTime.Now;
    }

    /// <summary>
    /// Provides an instance of a IDateTimeProvider instance.
    /// Defaults to the SystemDateTimeProvider.
    /// </summary>
    public class DateTimeProviderFactory : BaseFactory
    {
        /// <summary>
        /// The lambda supplies SystemDateTimeProvider as the default instance.
        /// </summary>
        public IDateTimeProvider DateTimeProvider => ServeInstance<IDateTimeProvider>(() => new SystemDateTimeProvider());
    }
}
