using System.Collections.Generic;
using Chartplanner.Model;
using Chartplanner.Services.OrderService;

namespace Chartplanner.Manager.DofManager
{
    /// <summary>
    /// Kind of order file to write.
    /// </summary>
    public enum DofType
    {
        Order,
        Quote,
        Update,
        NtmUpdate,
        NtmSync,
        Save
    }

    public interface IWriteDofFile
    {
        /// <summary>
        /// ntmYearWeek is nullable and sendDirectlyToShip defaults to false.
        /// </summary>
        void Write(string outputFileName, DofType dofType, string reference, string encValidity, string arcsValidity,
            IList<Publication> publications, IList<IWaypoint> waypoints, int? ntmYearWeek, string encUpdateCd, string adpValidity, bool sendDirectlyToShip = false);

        string GetDofContent(SendOrderRequest sendOrderRequest);
    }
}
