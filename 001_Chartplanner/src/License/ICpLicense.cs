/*
 * License details exposed to the rest of the program: the API key, ship identity, license date and
 * signature, per-module licenses, module summaries, the voyage-planning switch and the ENC viewer
 * licenses.
 */
using System;
using System.Collections.Generic;
using Chartplanner.License.Model;

namespace Chartplanner.License
{
    /// <summary>
    /// Not really a license (true or false results), but more a collection of litle functions on the cpLicense information.
    /// </summary>
    public interface ICpLicense
    {
        string ApiKey { get; }

        bool HasApiKey { get; }

        /// <summary>
        /// Imo and ShipId have setters, unlike the other identity values here, so callers can
        /// change them on a loaded license.
        /// </summary>
        int? Imo { get; set; }

        string ImoAsString { get; }

        DateTime LicenseDate { get; }

        int ShipId { get; set; }

        string ShipName { get; }

        string Signature { get; }

        string AllModulesInfo { get; }

        string ExpiringModulesInfo { get; }

        /// <summary>
        /// Each module property returns an IModuleLicense, which carries an enabled flag, an end
        /// date and a module name.
        /// </summary>
        IModuleLicense AdpModule { get; }

        IModuleLicense ArcsModule { get; }

        IModuleLicense AvcsPrimarModule { get; }

        IModuleLicense DBookshelfModule { get; }

        IModuleLicense DigitalNtmModule { get; }

        IModuleLicense DLogModule { get; }

        IModuleLicense EnpModule { get; }

        IModuleLicense FleetManagerModule { get; }

        IModuleLicense MedicModule { get; }

        IModuleLicense PortProModule { get; }

        bool IsVoyagePlanningEnabled { get; }

		/// <summary>
		/// A settable list, so the whole set of ENC viewer licenses can be replaced.
		/// </summary>
		List<IEncViewerLicense> EncViewerLicenses { get; set; }
	}
}
