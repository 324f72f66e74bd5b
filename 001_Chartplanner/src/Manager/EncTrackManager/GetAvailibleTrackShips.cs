/*
 * Asks the SQL Server ship tables for the ships whose subscription type has EncTrack set, and
 * returns them in name order as a map from ship id to name. Each call opens its own connection
 * using Windows integrated security.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Chartplanner.Manager.EncTrackManager
{
    public class GetAvailibleTrackShips
    {
        public static Dictionary<int, string> Get()
        {
            Dictionary<int, string> ids = new Dictionary<int, string>();
            using (SqlConnection conn = new SqlConnection("Data Source=sql.example;Integrated Security=true"))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("select s.Scheeps_ID as Id,RTRIM( s.Naam) as Naam  from nauticis.dbo.ARCS_Schepen a join Nauticis.dbo.Alle_Schepen s on s.Scheeps_ID = a.SCheeps_id join Nauticis.dbo.ENC_SubscriptionType b on a.enc_subscriptiontype_id = b.id where b.EncTrack = 1 order by s.Naam", conn))
                {
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        int id = (int)reader["Id"];
                        // RTRIM in the query removes trailing spaces; Trim here also removes
                        // leading ones.
                        string name = ((string)reader["Naam"]).Trim();
                        // Dictionary.Add throws ArgumentException if the join returns the same
                        // ship id twice.
                        ids.Add(id, name);
                    }
                }
            }

            return ids;
        }
    }
}
