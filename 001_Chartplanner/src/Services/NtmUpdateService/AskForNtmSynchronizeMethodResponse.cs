/*
 * Carries the synchronize-method dialog's chosen communication option to the caller.
 */
using Chartplanner.Manager;

namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmSynchronizeMethodResponse
    {
        public CommunicationOption CommunicationOption { get; set; }
    }
}
