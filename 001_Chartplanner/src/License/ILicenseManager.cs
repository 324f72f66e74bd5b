/*
 * Holds the current license, which can be the ship's own or an impersonated one. Impersonate
 * switches to another license, and RevertToOwnLicense or RevertToUnlicensed switch back. Two
 * events report changes to the own license and to the current license.
 */
using System;
using System.Security;
using Chartplanner.License.Model;

namespace Chartplanner.License
{
	public interface ILicenseManager
	{
		bool IsLicensed { get; }


		ICpLicense CurrentLicense { get; }

		bool IsImpersonationActive { get; }

		ICpLicense OwnLicense { get; }


		string LicenseFullFileNameInDataPath { get; }


		void Initialize();

		void ReplaceOwnLicenseWithContentsOf(string fullFileName);

		void ReplaceOwnLicenseWith(string licenseFileContents);

		void Impersonate(byte[] cpLicense);

		void Impersonate(int imoOrEncOnlineId, int? imoToImpersonate, string vesselNameToImpersonate, string apikeyToImpersonate);

		void RevertToOwnLicense();

		void RevertToUnlicensed();

		event Action OwnLicenseChanged;

		event Action LicenseChanged;
	}
}
