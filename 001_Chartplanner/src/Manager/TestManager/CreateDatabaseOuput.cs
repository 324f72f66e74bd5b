/*
 * Writes every publication in the database to an indented dump.json in the directory given to the
 * constructor, with its parts, replacements, corrections and coverage. CreateJsonFromDatabase
 * loads publications through the shared DatabaseConnectionManager.Entities context and projects
 * each one into an anonymous object. It then sorts them and serializes them with Json.NET. Along
 * the way, PolygonAsPolygonPoints turns each stored binary coverage into a well-known-text polygon
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Chartplanner.DbModel;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Newtonsoft.Json;

namespace Chartplanner.Manager.TestManager
{
    public class CreateDatabaseOuput
    {
        private readonly string _dirName;

        public CreateDatabaseOuput( string dirName )
        {
            _dirName = dirName;
        }

        public void CreateJsonFromDatabase()
        {
            new LoggingFactory().Controller.CpLogger.Log( "Dumping database contents" );

            // ToList runs the query before Select, so the projection, including the
            // PolygonAsPolygonPoints calls, executes in memory and is not translated to SQL.
            var query = DatabaseConnectionManager.Entities.Publication
                .Include( "Part" )
                .Include( "PublicationReplacedBy" )
                .ToList().
                Select( s => new
                {
                    DbModelType = "CP publication",
                    s.Type,
                    s.PublicationName,
                    s.Description,
                    s.Edition,
                    PublicationReplacedBy = s.PublicationReplacedBy.Select( p => new
                    {
                        DbModelType = "cp PublicationReplacedBy",
                        p.Publication.PublicationName,
                        p.ReplacementPublication
                    } ),
                    s.ReplacedByString,
                    s.Cancelled,
                    s.FilterAllAvailableNotices,
                    s.FilterRegularNotices,
                    NtmCorrection = s.NtmCorrection.Select( p => new
                    {
                        NtmCorrectionGraphic = p.NtmCorrectionGraphic.Select( c => new
                        {
                            c.Type,
                            c.Url
                        } ),
                        p.Notice,
                        p.NoticeSortValue,
                        p.Week,
                        p.Year,
                        p.Corrected,
                        p.Inforce,
                        p.CancelledWeek,
                        p.CancelledYear,
                        p.NtmCorrectionType,
                        p.HashKey,
                        p.Publication.PublicationName
                    } ),
                    s.NtmOutfit,
                    s.ScaleOrUsageBand,
                    s.Layer,
                    s.HashKey,
                    s.SortValue,
                    s.SetNoticeFilter,
                    s.FilterTandPNotices,
                    NtmCorrectionProxy = s.NtmCorrectionProxy.Select( p => new
                    {
                        NtmCorrectionGraphic = p.NtmCorrectionGraphic.Select( c => new
                        {
                            c.Type,
                            c.Url
                        } ),
                        p.Notice,
                        p.NoticeSortValue,
                        p.Week,
                        p.Year,
                        p.Corrected,
                        p.Inforce,
                        p.CancelledWeek,
                        p.CancelledYear,
                        p.NtmCorrectionType,
                        p.HashKey,
                        p.Publication.PublicationName
                    } ),
                    s.OpenCorrections,
                    s.HasTracingFiles,
                    s.HasBlockFiles,
                    s.HasNoteFiles,
                    s.HasDepthTableFiles,
                    Polygon = PolygonAsPolygonPoints( s.Coverage ),
                    Parts = s.Part.OrderBy( o => o.PartName ).Select( p => new
                    {
                        p.PartName,
                        p.Description,
                        p.Edition,
                        p.ScaleOrUsageBand,
                        p.Layer,
                        Polygon = PolygonAsPolygonPoints( p.Coverage ),
                        p.Publication.PublicationName
                    } )
                } );

            // Sorting by Type and then by PublicationName makes the output order independent of
            // the order the database returns rows. The settings make the serializer skip
            // self-referencing loops instead of throwing.
            var json = JsonConvert.SerializeObject( query.OrderBy( s => s.Type ).ThenBy( s => s.PublicationName ), Formatting.Indented,
                new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                }
            );

            var filepath = Path.Combine( _dirName, "dump.json" );

            // Any existing dump.json in the directory is overwritten.
            File.WriteAllText( filepath, json );

            new LoggingFactory().Controller.CpLogger.Log( "Dumped database contents to " + filepath );
        }

        /// <summary>
        /// Decodes a coverage blob made of one or more rings. Each ring is a UInt16 point count
        /// followed by that many pairs of little-endian 32-bit floats, x then y. A null array
        /// yields null and an empty array yields an empty string.
        /// </summary>
        public static string PolygonAsPolygonPoints( byte[] bytes )
        {
            if ( bytes == null )
                return null;

            if ( bytes.Count() == 0 )
                return String.Empty;

            BinaryReader reader = new BinaryReader( new MemoryStream( bytes ) );

            List<string> polygons = new List<string>();

            // Loops until the reader reaches the end of the array. If the blob is cut short inside
            // a ring, BinaryReader throws EndOfStreamException.
            do
            {
                var numOfpoints = reader.ReadUInt16();


                List<string> points = new List<string>();

                for ( int i = 0; i < numOfpoints; i++ )
                {
                    // Invariant culture always writes a dot as the decimal separator, so the
                    // commas that separate points are never confused with decimals.
                    var x = reader.ReadSingle().ToString( CultureInfo.InvariantCulture );
                    var y = reader.ReadSingle().ToString( CultureInfo.InvariantCulture );;
                    // Each point is written y first, then x. A ring takes 2 + 8n bytes, so a
                    // 26-byte blob holding (1,2), (3,4), (5,6) gives "POLYGON ((2 1, 4 3, 6 5))".
                    points.Add( y + " " + x );
                }

                polygons.Add( "((" + string.Join( ", ", points.Select( pnt => pnt ?? "" ) ) + "))" );
            } while ( reader.BaseStream.Position < bytes.Length );

            // A single ring becomes POLYGON. Two or more become MULTIPOLYGON with each ring as its
            // own polygon, for example "MULTIPOLYGON (((2 1, 4 3)), ((8 7, 10 9)))".
            var multipolygon = polygons.Count == 1 ? "POLYGON " + polygons[0] : "MULTIPOLYGON (" + string.Join( ", ", polygons.Select(polygon => polygon)) + ")";

            return multipolygon;
        }
    }
}
