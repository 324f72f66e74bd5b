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
        /// Everything after the publications is optional: no route, no NtM week, no update CD, no ADP
        /// validity, and sendDirectlyToShip false.
        /// </summary>
        void Write(string outputFileName, DofType dofType, string reference, string encValidity, string arcsValidity,
            IList<Publication> publications, IList<IWaypoint> waypoints = null, int? ntmYearWeek = null, string encUpdateCd = null, string adpValidity = null, bool sendDirectlyToShip = false);

        string GetDofContent(SendOrderRequest sendOrderRequest);
    }
}
