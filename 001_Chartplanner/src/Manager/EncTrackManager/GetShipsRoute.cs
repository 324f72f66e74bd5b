/*
 * Builds a route from a tracked ship's position reports within a time window. Each report's point
 * becomes a rhumb line waypoint at the vessel's default speed, and the waypoints follow the
 * reports' timestamp order. The ship is matched by its licence id, and each call opens its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;

namespace Chartplanner.Manager.EncTrackManager
{
    public class GetShipsRoute
    {
        public static List<Waypoint> Get(int trackShipId, DateTime from, DateTime to)
        {
            List<Waypoint> waypoints = new List<Waypoint>();
            using (SqlConnection conn = new SqlConnection("Data Source=sql.example;Integrated Security=true"))
            {
                conn.Open();
                // STX and STY take the X and Y of each stored point. The window is inclusive at
                // both ends, and ORDER BY fixes the order of the waypoints.
                using (SqlCommand cmd = new SqlCommand("select p.Position.STX as X,Position.STY as Y from tracking.dbo.PositionReport p join tracking.dbo.TrackingDevice td on td.id = p.TrackingDeviceID join tracking.dbo.ship s on s.id = td.ShipID where p.MobileTimeStamp >= @From and p.MobileTimeStamp <= @To and s.DalmefenLicenceId = @Id order by p.MobileTimeStamp", conn))
                {
                    cmd.Parameters.AddWithValue("@Id", trackShipId);
                    cmd.Parameters.AddWithValue("@From", from);
                    cmd.Parameters.AddWithValue("@To", @to);

                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The casts require double values; a NULL coordinate throws
                        // InvalidCastException.
                        double x = (double)reader["X"];
                        double y = (double)reader["Y"];
                        // The default speed is read from the vessel settings again for each row,
                        // so every waypoint gets the value current at import time.
                        waypoints.Add(new Waypoint(new Point(x, y), LegType.RhumbLine, VesselSettingsManager.GetSetting(v => v.DefaultSpeed)));
                    }
                }
            }

            return waypoints;
        }
    }
}
