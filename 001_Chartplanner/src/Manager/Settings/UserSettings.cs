/*
 * Per-user settings: a CC mail address and a selected NtmOutfit id that defaults to 1.
 */
namespace Chartplanner.Manager.Settings
{
    public class UserSettings
    {
        public string? CCMail { get; set; }
        public long SelectedNtmOutfit { get; set; } = 1 ;
    }
}
