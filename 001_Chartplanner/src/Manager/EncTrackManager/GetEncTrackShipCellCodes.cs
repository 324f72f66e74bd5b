/*
 * Returns the distinct cell codes that one tracked ship entered within a time window, using a
 * single parameterised query on the tracking database per call. The given id is compared with the
 * ship's licence id column, not with its own row id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Chartplanner.Manager.EncTrackManager
{
    public class GetEncTrackShipCellCodes
    {

        public static List<string> Get(int trackShipId, DateTime from, DateTime to)
        {
            List<string> cellCodes = new List<string>();
            using (SqlConnection conn = new SqlConnection("Data Source=sql.example;Integrated Security=true"))
            {
                conn.Open();
                // Both bounds are inclusive, so a visit entered exactly at `to` is counted.
                // DISTINCT collapses repeated visits of a cell into one code.
                using (SqlCommand cmd = new SqlCommand("select distinct c.CellCode as CellCode from tracking.dbo.CellVisited  c join tracking.dbo.ship s on s.ID = c.ShipId where c.DateEntered >= @From and c.DateEntered <= @To and s.DalmefenLicenceId = @Id", conn))
                {
                    cmd.Parameters.AddWithValue("@Id", trackShipId);
                    cmd.Parameters.AddWithValue("@From", from);
                    cmd.Parameters.AddWithValue("@To", to);

                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The direct cast throws InvalidCastException if a CellCode value is NULL.
                        cellCodes.Add((string)reader["CellCode"]);
                    }
                }
            }
            return cellCodes;
        }
    }
}
