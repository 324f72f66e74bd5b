/*
 * Loads reference data from the database entities exposed by DatabaseConnectionManager and turns
 * it into model objects: ports, contextual and WMS map layers, publications with their coverages,
 * and TSS geometries. Ports, layers, publications and publication types are built once into static
 * fields shared by every instance. They are reused until ClearCache nulls them, and the next call
 * then rebuilds from the database. GetPublications depends on GetPublicationTypes, whose fixed
 * type and layer table decides which database type names and layer codes are accepted. The TSS
 * methods are not cached; they also export the rows to a semicolon-separated file and import them
 * back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Helper.Utils.FileHelpers;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Mapping.Functions;
using Chartplanner.Helper.Net.String;
using System.Text;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Chartplanner.Model
{
    public class DataManager : IDataManager
    {
        /// <summary>
        /// Static, so every DataManager instance shares these caches; null means not loaded yet or
        /// cleared.
        /// </summary>
        private static IList<Port> _portsCache;
        private static List<ContextualLayerMapLayer> _contextualLayersCache;
        private static List<WmsLayerMapLayer> _wmsLayersCache;
        private static List<Publication> _publicationsCache;
        private static ReadOnlyCollection<PublicationType> _publicationTypesCache;

        /// <summary>
        /// Only drops the references; each getter reloads from the database on its next call. Types
        /// and publications are cleared together, so rebuilt publications point at freshly built
        /// type objects.
        /// </summary>
        public void ClearCache()
        {
            _portsCache = null;
            _contextualLayersCache = null;
            _wmsLayersCache = null;
            _publicationsCache = null;
            _publicationTypesCache = null;
        }

        /// <summary>
        /// Reads every TSS row on each call and converts its stored bytes with
        /// ConvertBytesToGeometry. ToList on a ConcurrentBag does not keep the database order.
        /// </summary>
        public IList<Geometry> GetTSS()
        {
            var geometryBag = new ConcurrentBag<Geometry>();
            foreach (var dbTSS in DatabaseConnectionManager.Entities.TSS)
            {
                geometryBag.Add(
                    ConvertBytesToGeometry.Convert(dbTSS.Geometry));
            }
            IList<Geometry> geometry = geometryBag.ToList();
            return geometry;
        }

        /// <summary>
        /// Writes a header line, then one line per row: the geometry bytes as a hex string, the Id
        /// and a trailing separator, so Id 1 becomes hex;1;. ReadTssCsvWriteToTssDb reads this
        /// layout back.
        /// </summary>
        public void WriteDbTSSToCsv(string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Geometry;Id");
            foreach (var dbTSS in DatabaseConnectionManager.Entities.TSS)
            {
                var stringTssDb = dbTSS.Geometry.ByteArrayToHexString();
                sb.AppendLine($"{stringTssDb};{dbTSS.Id};");
            }

            var fileWriter = new WriteCsvFile();
            fileWriter.WriteCsv(path, sb);
        }

        public void ReadTssCsvWriteToTssDb(string path)
        {
            //"Geometry;Id
            //01730200000001000000010000003FF08638E94D5E124012A50A4D8BF737;1"
            var result = new ReadCsvFile(path, ';');
            // Starts at 1 to skip the header line. Only the first two columns are read, so the
            // trailing separator is ignored.
            for (var i = 1; i < result.NumOfLinesRead; i++)
            {
                var contents = result.LineContent(i);
                var firstColumn = contents[0];
                var secondColumn = contents[1];
                var hexData = firstColumn.HexStringToByteArray();
                // A non-numeric Id is not rejected: TryParse leaves intData at 0 and the row is
                // still added with Id 0.
                int.TryParse(secondColumn, out var intData);

                var tss = new Chartplanner.DbModel.TSS()
                {
                    Geometry = hexData,
                    Id = intData
                };
                DatabaseConnectionManager.Entities.TSS.Add(tss);

            }
            // Saved once after the loop, so nothing is persisted until every line has been added
            // to the context.
            DatabaseConnectionManager.Entities.SaveChanges();
        }

        public IList<Port> GetPorts()
        {
            if (_portsCache == null)
            {
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _portsCache init");
                System.Collections.Concurrent.ConcurrentBag<Port> portBag = new System.Collections.Concurrent.ConcurrentBag<Port>();

                // The body runs on several threads, which is why the results go into a
                // ConcurrentBag and not a List. The cached list order is therefore not the
                // database order.
                Parallel.ForEach(DatabaseConnectionManager.Entities.Port, delegate (Chartplanner.DbModel.Port dbPort)
                {
                    string name = dbPort.Name;
                    string region = dbPort.Region;
                    double latitude = dbPort.Latitude;
                    double longitude = dbPort.Longitude;
                    byte portZize = dbPort.Size;
                    // Point takes X first, so Location holds longitude as X and latitude as Y, the
                    // same convention Leg and Waypoint use. The stored byte is cast directly to
                    // Portsize.
                    portBag.Add(new Port(
                        name,
                        region,
                        new Point(longitude, latitude),
                        (Portsize)portZize));
                });
                
                _portsCache = portBag.ToList();
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _portsCache init done");
            }
            return _portsCache;
        }

        /// <summary>
        /// Each layer keeps only the parts valid at load time, meaning ValidFrom before now and
        /// ValidUntil after now, both exclusive. The filter runs once, so parts that become valid
        /// or expire later only show up after ClearCache.
        /// </summary>
        public List<ContextualLayerMapLayer> GetContextualLayers()
        {
            if (_contextualLayersCache == null)
            {
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _contextualLayersCache init");
                _contextualLayersCache = new List<ContextualLayerMapLayer>();

                // foreach consumes the AsParallel query on the calling thread, so the List.Add
                // calls run one at a time. Without AsOrdered, the layer order is not guaranteed.
                foreach (var dbContextual in DatabaseConnectionManager.Entities.ContextualLayer.AsParallel())
                {
                    var contextualLayerMapLayer = new ContextualLayerMapLayer(dbContextual);
                    var currentDateContextualLayerParts = dbContextual.ContextualLayerPart.Where(p => p.ValidFrom < DateTime.Now && p.ValidUntil > DateTime.Now);
                    foreach (var part in currentDateContextualLayerParts)
                    {
                        contextualLayerMapLayer.ContextualLayerParts.Add(
                            new ContextualLayerPartMappingModel(part, ConvertBytesToGeometry.Convert(part.Coverage)));
                    }
                    _contextualLayersCache.Add(contextualLayerMapLayer);
                }
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _contextualLayersCache init done");
            }
            return _contextualLayersCache;
        }

        /// <summary>
        /// Wraps every WmsLayer row without filtering, with the same caching and ordering as the
        /// contextual layers.
        /// </summary>
        public List<WmsLayerMapLayer> GetWmsLayers()
        {
            if (_wmsLayersCache == null)
            {
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _wmsLayersCache init");
                _wmsLayersCache = new List<WmsLayerMapLayer>();
                foreach (var dbWms in DatabaseConnectionManager.Entities.WmsLayer.AsParallel())
                {
                    _wmsLayersCache.Add(new WmsLayerMapLayer(dbWms));
                }
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _wmsLayersCache init done");
            }
            return _wmsLayersCache;
        }


        /// <summary>
        /// Builds a publication for each non-cancelled row and resolves its Type against
        /// GetPublicationTypes. The publication's own coverage and its parts' coverages are all
        /// attached to that publication, under the layer that matches each code.
        /// </summary>
        public List<Publication> GetPublications()
        {
            if (_publicationsCache == null)
            {
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _publicationsCache init");
                // Calling this first also fills the type cache, so the cached publications refer
                // to the cached type objects.
                IReadOnlyCollection<PublicationType> publicationTypes = GetPublicationTypes();

                _publicationsCache = new List<Publication>();
                var publications = new SortedList<long, Publication>();
                // Name-to-type and per-type code-to-layer lookups. SortedList.Add throws on a
                // duplicate key, so a repeated type name, or a repeated code within one type,
                // makes the load fail. MISC and eBook get empty maps, so their publications never
                // receive coverage.
                var builtInTypes = new SortedList<string, PublicationType>();
                var layersPerType = new Dictionary<PublicationType, SortedList<string, PublicationLayer>>();

                foreach (PublicationType type in publicationTypes)
                {
                    builtInTypes.Add(type.Name, type);
                    SortedList<string, PublicationLayer> layerByCode = new SortedList<string, PublicationLayer>();
                    layersPerType.Add(type, layerByCode);
                    foreach (PublicationLayer layer in type.Layers)
                        layerByCode.Add(layer.Code, layer);
                }

                new LoggingFactory().Controller.CpLogger.Log("CP-853 _publicationsCache init publications");
                // Include loads the parts in the same query, and ToList materialises the rows
                // before the loop runs.
                foreach (DbModel.Publication dbPub in DatabaseConnectionManager.Entities.Publication.Include("Part")
                    .Where(p => p.Cancelled == false).ToList())
                {
                    // The trimmed Type must match a type name exactly; an unknown name makes the
                    // indexer throw KeyNotFoundException.
                    Publication pub = new Publication(dbPub.Id, 
                        dbPub.PublicationName,
                        builtInTypes[dbPub.Type.Trim()], dbPub.Description, dbPub.Edition, dbPub.ScaleOrUsageBand);
                    _publicationsCache.Add(pub);
                    // Keyed by Id so parts can be matched to loaded publications; a duplicate Id
                    // throws ArgumentException.
                    publications.Add(pub.Id, pub);
                    // Publication-level coverage needs a usage band, non-empty coverage bytes and
                    // a layer code the type knows. Otherwise the publication is kept without
                    // coverage.
                    if (dbPub.ScaleOrUsageBand != null && dbPub.Coverage != null && dbPub.Coverage.Length > 0)
                    {
                        var layerByCode = layersPerType[pub.Type];
                        if (layerByCode.ContainsKey(dbPub.Layer))
                            pub.AddCoverage(layerByCode[dbPub.Layer],
                                ConvertBytesToGeometry.Convert(dbPub.Coverage));
                    }
                    foreach (var dbPart in dbPub.Part)
                    {
                        if (publications.ContainsKey(dbPart.PublicationId))
                        {
                            var description = dbPart.Description;
                            var edition = dbPart.Edition;
                            var usageBand = dbPart.ScaleOrUsageBand;
                            var dbPartLayer = dbPart.Layer.Trim();
                            var name = dbPart.PartName;
                            var coverage = dbPart.Coverage;
                            pub.AddPart(new Part(pub, description, edition, usageBand, name));
                            // As with the publication-level coverage, a part whose layer code
                            // is not known for the type gets no coverage.
                            if (coverage.Length>0 && layersPerType[pub.Type].ContainsKey(dbPartLayer))
                                pub.AddCoverage(layersPerType[pub.Type][dbPartLayer], ConvertBytesToGeometry.Convert(coverage));
                        }
                    }
                }
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _publicationsCache init done");
            }
            return _publicationsCache;
        }

        /// <summary>
        /// Builds the fixed table of seven publication types and caches it read-only. Layer codes
        /// are what the database Layer values are matched against. Codes repeat across types (O in
        /// ENC, ARCS and PAPER), which is why GetPublications keeps one code map per type.
        /// </summary>
        public ReadOnlyCollection<PublicationType> GetPublicationTypes()
        {
            if (_publicationTypesCache == null)
            {
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _publicationTypesCache init");
                var types = new List<PublicationType>();
                var layers = new List<PublicationLayer>();
                // The type is created with its list before the layers exist, because each layer
                // needs its owning type.
                var encType = new PublicationType("ENC", layers);
                types.Add(encType);
                layers.Add(new PublicationLayer("Overview", encType, "O", PublicationLayerTier.Overview));
                layers.Add(new PublicationLayer("General", encType, "G", PublicationLayerTier.General));
                layers.Add(new PublicationLayer("Coastal", encType, "C", PublicationLayerTier.Coastal));
                layers.Add(new PublicationLayer("Approach", encType, "A", PublicationLayerTier.Approach));
                layers.Add(new PublicationLayer("Harbour", encType, "H", PublicationLayerTier.Harbour));
                layers.Add(new PublicationLayer("Berthing", encType, "B", PublicationLayerTier.Berthing));

                var arcsLayers = new List<PublicationLayer>();
                var arcs = new PublicationType("ARCS", arcsLayers);
                types.Add(arcs);
                arcsLayers.Add(new PublicationLayer("Overview", arcs, "O", PublicationLayerTier.Overview));
                arcsLayers.Add(new PublicationLayer("General", arcs, "G", PublicationLayerTier.General));
                arcsLayers.Add(new PublicationLayer("Coastal", arcs, "C", PublicationLayerTier.Coastal));
                arcsLayers.Add(new PublicationLayer("Approach", arcs, "A", PublicationLayerTier.Approach));
                arcsLayers.Add(new PublicationLayer("Harbour", arcs, "H", PublicationLayerTier.Harbour));
                arcsLayers.Add(new PublicationLayer("Berthing", arcs, "B", PublicationLayerTier.Berthing));

                var adpLayers = new List<PublicationLayer>();
                var adp = new PublicationType("ADP", adpLayers);
                types.Add(adp);
                adpLayers.Add(new PublicationLayer("Total tide", adp, "TT", PublicationLayerTier.Overview));
                adpLayers.Add(new PublicationLayer("List of lights", adp, "LL", PublicationLayerTier.General));
                adpLayers.Add(new PublicationLayer("Radiosignals vol 1345", adp, "RS1", PublicationLayerTier.Coastal));
                adpLayers.Add(new PublicationLayer("Radiosignals vol 2", adp, "RS2", PublicationLayerTier.Approach));
                adpLayers.Add(new PublicationLayer("Radiosignals vol 6", adp, "RS", PublicationLayerTier.Harbour));

                var npLayers = new List<PublicationLayer>();
                var np = new PublicationType("NP", npLayers);
                types.Add(np);
                npLayers.Add(new PublicationLayer("Pilots", np, "NP", PublicationLayerTier.Overview));
                npLayers.Add(new PublicationLayer("List of lights", np, "LL", PublicationLayerTier.General));
                npLayers.Add(new PublicationLayer("Radiosignals vol.1", np, "RS1", PublicationLayerTier.Coastal));
                npLayers.Add(new PublicationLayer("Radiosignals vol.3", np, "RS3", PublicationLayerTier.Approach));
                npLayers.Add(new PublicationLayer("Radiosignals vol.6", np, "RS6", PublicationLayerTier.Harbour));
                npLayers.Add(new PublicationLayer("Tide tables", np, "TT", PublicationLayerTier.Berthing));

                var paperLayers = new List<PublicationLayer>();
                var paper = new PublicationType("PAPER", paperLayers);
                types.Add(paper);
                paperLayers.Add(new PublicationLayer("Overview", paper, "O", PublicationLayerTier.Overview));
                paperLayers.Add(new PublicationLayer("General", paper, "G", PublicationLayerTier.General));
                paperLayers.Add(new PublicationLayer("Coastal", paper, "C", PublicationLayerTier.Coastal));
                paperLayers.Add(new PublicationLayer("Approach", paper, "A", PublicationLayerTier.Approach));
                paperLayers.Add(new PublicationLayer("Harbour", paper, "H", PublicationLayerTier.Harbour));
                paperLayers.Add(new PublicationLayer("Berthing", paper, "B", PublicationLayerTier.Berthing));

                var enpLayers = new List<PublicationLayer>();
                var enp = new PublicationType("eNP", enpLayers);
                types.Add(enp);
                enpLayers.Add(new PublicationLayer("ePilots", enp, "eNP", PublicationLayerTier.Overview));


                var miscLayers = new List<PublicationLayer>();
                var misc = new PublicationType("MISC", miscLayers);
                types.Add(misc);

                var ebookLayers = new List<PublicationLayer>();
                var ebook = new PublicationType("eBook", ebookLayers);
                types.Add(ebook);

                // ReadOnlyCollection stops callers from adding or removing types in the shared
                // cache.
                _publicationTypesCache = new ReadOnlyCollection<PublicationType>(types);
                new LoggingFactory().Controller.CpLogger.Log("CP-853 _publicationTypesCache init done");

            }
            return _publicationTypesCache;
        }

    }
}
