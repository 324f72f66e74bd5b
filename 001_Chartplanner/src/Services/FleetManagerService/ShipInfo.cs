/*
 * Plain data holders: ShipInfo for the fleet ship list and ImpersonationDetails for the key and
 * license data used to view another ship.
 */
using Chartplanner.FleetManagerServiceReference;

namespace Chartplanner.Services.FleetManagerService
{
	public class ShipInfo
	{
		/// <summary>
		/// Falls back to the ship id when there is no IMO, e.g. "Alpha (ID 12, Enc)" or "Alpha (IMO
		/// 1234567, Enc)"; the license type prints as its enum name.
		/// </summary>
		public string ConcattedInfo => $"{this.ShipName} ({(this.Imo == null ? $"ID {this.ShipId}" : $"IMO {this.Imo}")}, {this.LicenseType})";
		public int ShipId { get; set; }
		public int? Imo { get; set; }
		public string ShipName { get; set; }
		public string ApiKey { get; set; }
		public bool HasCpLicense { get; set; }
		public byte[] CpLicense { get; set; }
		public LicenseType LicenseType { get; set; }
	}

	public class ImpersonationDetails
	{
		public string ApiKey { get; set; }
		public byte[] CpLicense { get; set; }
	}
}
