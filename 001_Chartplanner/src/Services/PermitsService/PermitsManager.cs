using Chartplanner.EncViewer;
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
	public class PermitsManager : IPermitsManager
	{
		/// <summary>
		/// Permits are always downloaded to the path; installing them in the viewer happens only
		/// for AVCS or S63 (all charts) and with a valid viewer licence.
		/// </summary>
		public void DownloadAndInstallPermits(string destinationPath, PermitType permitType)
		{
			new GetPermitsClient().DownloadPermits(destinationPath, permitType);

			// Only update ADPs if AVCS or S63 (all charts) is selected by the user
			if ((permitType == PermitType.S63 || permitType == PermitType.Avcs) && EncViewerLibrary.HasValidLicense())
			{
				EncViewerLibrary.GetSencManager().InstallPermit(destinationPath);
			}
		}
	}
}
