/*
 * Settable details of one ENC viewer license: dongle content, installation id and permit name.
 */
namespace Chartplanner.License.Model
{
	public interface IEncViewerLicense
	{
		string DongleContent { get; set; }

		string InstallationId { get; set; }

		string PermitName { get; set; }
	}
}
