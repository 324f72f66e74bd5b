/*
 * Central factory for the Notice to Mariners services: import, synchronization and update
 * managers, user dialogs, the ping, the DOF writer, the week-behind calculation and the service
 * client. Most members pass a constructing lambda to BaseFactory.ServeInstance. GetUpdateFunction
 * does not: it creates a new getter object on every call. The two channel selectors use different
 * enums. Updates use NtmCommunicationOption, while outfit synchronization uses
 * CommunicationOption.
 */
using System;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.NtmUpdateService;
using Chartplanner.Services.NtmUpdateService.Function;


namespace Chartplanner.Services.NtmUpdateService
{
    public class NtmUpdateServiceFactory : BaseFactory
    {

        /// <summary>
        /// The given progressReporter, which may be null, is captured by the lambda passed to
        /// ServeInstance.
        /// </summary>
        public INtmImportUpdateManager NtmImportUpdateManager(IProgressReader progressReporter = null)
        {
            return ServeInstance(() => new NtmImportUpdateManager(progressReporter));
        }

        /// <summary>
        /// Same manager type as above, but always constructed with a null reporter.
        /// </summary>
        public INtmImportUpdateManager NtmImportUpdateManagerSilent
        {
            get { return ServeInstance(() => new NtmImportUpdateManager(null)); }
        }


        public INtmSynchronizationManager NtmSynchronizationManager
        {
            get { return ServeInstance(() => new NtmSynchronizationManager()); }
        }

        public INtmUpdateManager NtmUpdateManager
        {
            get { return ServeInstance(() => new NtmUpdateManager()); }
        }

        public IAskForNtmSynchronizeMethod AskForSynchronizeMethod
        {
            get { return ServeInstance(() => new AskForNtmSynchronizeMethodWpf()); }
        }

        public IAskForNtmUpdateMethod AskForUpdateMethod
        {
            get { return ServeInstance(() => new AskForNtmUpdateMethod()); }
        }

        public IAskForWeekNumber AskForWeekNumber
        {
            get { return ServeInstance(() => new AskForNtmWeekNumberWpf()); }
        }

        public IExecuteSynchronize ExecuteSynchronize
        {
            get { return ServeInstance(() => new ExecuteSynchronize()); }
        }

        public IPingOnlineNtmUpdateService PingOnlineNtmUpdateService
        {
            get { return ServeInstance(() => new PingOnlineNtmUpdateService()); }
        }

        public IWriteNtmDofFile WriteNtmDofFile
        {
            get { return ServeInstance(() => new WriteNtmDofFile()); }
        }

        /// <summary>
        /// Email and SaveRequestToFile share ViaEmailOrFileNtmUpdate. OpenNtmUpdateFile opens files
        /// from disk. Online receives the user-prompt helper.
        /// </summary>
        public IGetNtmUpdate GetUpdateFunction(NtmCommunicationOption communicationOption)
        {
            switch (communicationOption)
            {
                case NtmCommunicationOption.Email:
                case NtmCommunicationOption.SaveRequestToFile:
                    return new ViaEmailOrFileNtmUpdate();
                case NtmCommunicationOption.OpenNtmUpdateFile:
                    return new ViaOpenNtmUpdateFile();
                case NtmCommunicationOption.Online:
                    return new GetOnlineNtmUpdate(new UserInteractionFactory().AskUser);
                default:
                    // Reached for any NtmCommunicationOption value that no case above handles.
                    throw new ArgumentOutOfRangeException(nameof(communicationOption));
            }
        }

        /// <summary>
        /// Maps Email, File and Online to their outfit synchronizers through ServeInstance.
        /// </summary>
        public ISynchronizeNtmOutfit GetSycnhronizationFunction(CommunicationOption communicationOption)
        {
            switch (communicationOption)
            {
                case CommunicationOption.Email:
                    return ServeInstance(() => new SynchronizeNtmOutfitEmail());
                case CommunicationOption.File:
                    return ServeInstance(() => new SynchronizeNtmOutfitFile());
                case CommunicationOption.Online:
                    return ServeInstance(() => new SynchronizeNtmOutfitOnline());
                default:
                    throw new ArgumentOutOfRangeException(nameof(communicationOption));
            }
        }

        public ICalculateNtmUpdateBehind GetCacluateNtmBehind
        {
            get { return ServeInstance(() => new CalculateNtmUpdateBehind()); }
        }

        public INtmUpdateService NtmUpdateService
        {
            get
            {
                // The string selects the endpoint named NtmUpdateServiceHttpEndpoint.
                return ServeInstance(() => new NtmUpdateServiceClient("NtmUpdateServiceHttpEndpoint"));
            }
        }
    }
}
