/*
 * Three communication channels: File, Email and Online.
 */
namespace Chartplanner.Manager
{
    public enum CommunicationOption
    {
        File,
        Email,
        Online
    }
}
