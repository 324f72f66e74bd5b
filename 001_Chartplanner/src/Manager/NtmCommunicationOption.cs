/*
 * Ntm exchange channels: open an update file, save a request to file, email, or online.
 */
namespace Chartplanner.Manager
{
    public enum NtmCommunicationOption
    {
        OpenNtmUpdateFile,
        SaveRequestToFile,
        Email,
        Online
    }
}
