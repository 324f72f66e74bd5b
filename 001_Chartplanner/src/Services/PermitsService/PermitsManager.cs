using Chartplanner.EncViewer;
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Services.PermitsService
{
	public class PermitsManager : IPermitsManager
	{
		/// <summary>
		/// Permits are always downloaded to the path; installing them in the viewer happens only
		/// for AVCS or All and with a valid viewer licence.
		/// </summary>
		public void DownloadAndInstallPermits(string destinationPath, PermitType permitType)
		{
			new GetPermitsClient().DownloadPermits(destinationPath, permitType);

			// Only update ADPs if AVCS or All is selected by the user
			if ((permitType == PermitType.All || permitType == PermitType.Avcs) && EncViewerLibrary.HasValidLicense())
			{
				EncViewerLibrary.GetSencManager().InstallPermit(destinationPath);
			}
		}
	}
}
