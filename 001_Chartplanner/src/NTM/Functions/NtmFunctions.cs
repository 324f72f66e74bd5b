/*
 * Exposes the three NtM folder functions, each obtained through ServeInstance with a factory. The
 * file and provider functions are built on whatever IGetNtmFolderPath the GetNtmFolderPath
 * property serves, so both resolve week folders the same way.
 */
using Chartplanner.Helper.Utils;

namespace Chartplanner.NTM.Functions
{
    /// <summary>
    /// Hands out the functions on the NtM week folders through ServeInstance.
    /// </summary>
    public class NtmFunctions : BaseFactory
    {
        public IGetNtmFiles GetNtmFiles
        {
            get { return ServeInstance<IGetNtmFiles>(() => new GetNtmFiles(GetNtmFolderPath)); }
        }

        public IGetNtmProvidersFromDirectory GetNtmProviders
        {
            get { return ServeInstance<IGetNtmProvidersFromDirectory>(() => new GetNtmProvidersFromDirectory(GetNtmFolderPath)); }
        }

        public IGetNtmFolderPath GetNtmFolderPath
        {
            get { return ServeInstance<IGetNtmFolderPath>(() => new GetNtmFolderPath()); }
        }
    }
}
