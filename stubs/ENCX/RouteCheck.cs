// Stand-in for the ENCX chart renderer SDK's route check against the chart data of an open SENC.
using System;

namespace ENCX
{
    public class RouteCheck
    {
        public bool CheckAreasWithinSafetyDistance { get; set; }
        public bool CheckLinesWithinSafetyDistance { get; set; }

        /// <summary>
        /// Checks a route against the charts; needs an open SENC, which the stand-in never has, and
        /// it makes up no result.
        /// </summary>
        public string Check(GeoPoints points, GeoLineType lineType, double safetyContourMetres, decimal crossTrackMetres, S57Manager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }

            manager.EnsureOpen();
            throw new NotSupportedException("The stand-in holds no chart engine to check routes with.");
        }
    }
}
