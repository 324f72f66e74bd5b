/*
 * Plain settable holder for one ENC viewer license, filled by CpLicense from the file.
 */
namespace Chartplanner.License.Model
{
    public class EncViewerLicense : IEncViewerLicense
    {
        public string InstallationId { get; set; }
        public string DongleContent { get; set; }
        public string PermitName { get; set; }
    }
}
