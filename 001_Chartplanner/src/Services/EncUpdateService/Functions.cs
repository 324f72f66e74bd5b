/*
 * Hands out the ENC update helpers: the online ping, the channel-specific update getter, the
 * download handler, the nautical data service client and the week-number dialog. Every member
 * passes a constructing lambda to BaseFactory.ServeInstance, so the concrete class is chosen here
 * while callers see only interfaces.
 */
using System.Diagnostics;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager;
using Chartplanner.Model;
using Chartplanner.NauticalDataService;

namespace Chartplanner.Services.EncUpdateService
{
    [DebuggerStepThrough]
    internal class Functions : BaseFactory
    {
        public IPingOnlineEncUpdateService PingOnlineEncUpdateService
        {
            get { return ServeInstance(() => new PingOnlineEncUpdateService()); }
        }

        /// <summary>
        /// Maps the chosen channel to its getter: File to GetFileUpdate, Email to GetEmailUpdate
        /// and Online to GetOnlineUpdate.
        /// </summary>
        public IGetUpdate GetUpdateController(CommunicationOption communicationOption)
        {
            switch (communicationOption)
            {
                case CommunicationOption.File:
                    return ServeInstance(() => new GetFileUpdate());
                case CommunicationOption.Email:
                    return ServeInstance(() => new GetEmailUpdate());
                case CommunicationOption.Online:
                    return ServeInstance(() => new GetOnlineUpdate());
                default:
                    // Any enum value outside the three handled cases, including a cast integer,
                    // ends here.
                    throw new System.ArgumentOutOfRangeException(nameof(communicationOption));
            }
        }

        public IDownloadHandler DownloadHandler
        {
            get { return ServeInstance(() => new DownloadHandler()); }
        }

        public INauticalDataService NauticalDataService
        {
            // The string is handed to the client constructor to select the endpoint named
            // NauticalDataServiceHttpEndpoint.
            get { return ServeInstance(() => new NauticalDataServiceClient("NauticalDataServiceHttpEndpoint")); }
        }

        public IAskForWeekNumber AskForWeekNumber
        {
            get { return ServeInstance(() => new AskForWeekNumberWpf()); }
        }

    }
}
