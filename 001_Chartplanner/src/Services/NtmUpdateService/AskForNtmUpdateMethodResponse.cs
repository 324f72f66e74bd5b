/*
 * Carries the NtM communication option picked in the update-method dialog.
 */
using Chartplanner.Manager;

namespace Chartplanner.Services.NtmUpdateService
{
    public class AskForNtmUpdateMethodResponse
    {
        public NtmCommunicationOption CommunicationOption { get; set; }
    }
}
