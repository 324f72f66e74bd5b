/*
 * Holds one shared instance per route file format and imports a file by asking the listed
 * providers, in order, whether they recognise it. The first provider whose CheckFile returns true
 * does the import; if none does, Import returns null. The RTZ 1.0 and 1.1 providers are exposed as
 * properties but are not in the list used for detection.
 */
using System.Linq;
using Chartplanner.Manager.FileManager.RouteFileManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Rtz;

namespace Chartplanner.Manager.RouteImportExport
{
    class Routes
    {
        public static IRouteProvider AdmiraltyENavigator { get; } = new AdmiraltyENavigator();
        public static IRouteProvider Furuno { get; } = new Furuno();
        public static IRouteProvider MarisECDISv3 { get; } = new MarisECDISv3();
        public static IRouteProvider MarisECDISv4 { get; } = new MarisECDISv4();
        public static IRouteProvider TransasNaviSailor { get; } = new TransasNaviSailor();
        public static IRouteProvider ExcelXML { get; } = new ExcelXML();
        public static IRouteProvider TSV { get; } = new TSV();
        public static IRouteProvider BOD { get; } = new BOD();
        public static RtzRouteProvider Rtz_V1_0 { get; } = new RtzRouteProvider(RtzVersion.V1_0);
        public static RtzRouteProvider Rtz_V1_1 { get; } = new RtzRouteProvider(RtzVersion.V1_1);
        public static RtzRouteProvider Rtz_V1_2 { get; } = new RtzRouteProvider(RtzVersion.V1_2);
        static readonly IRouteProvider _jrc = new JRC();
        /// <summary>
        /// The default speed is read once when the class is initialised, so this provider keeps
        /// that value afterwards.
        /// </summary>
        static readonly IRouteProvider _kelvinHughesMantaRadarRouteFile = new KelvinHughesMantaRadarRouteFile(VesselSettingsManager.GetSetting<int>(v => v.DefaultSpeed));
        static readonly IRouteProvider _nacos1100Ecdis = new Nacos1100Ecdis();

        /// <summary>
        /// Static initialisers run in textual order, so the properties above are already set when
        /// this array is built; moving it above them would fill it with nulls.
        /// </summary>
        static readonly IRouteProvider[] _routeProviders = new[]
        {
            AdmiraltyENavigator, Furuno, MarisECDISv3, MarisECDISv4, TransasNaviSailor, ExcelXML, TSV, _jrc, BOD, Rtz_V1_2, _kelvinHughesMantaRadarRouteFile, _nacos1100Ecdis
        };

        public static Model.IRoute Import(string fileName)
        {
            IRouteProvider routeProvider = null;
            // Where is lazy, so providers after the first match are never asked; an exception from
            // any CheckFile reached goes to the caller.
            foreach (var model in _routeProviders.Where(model => model.CheckFile(fileName)))
            {
                routeProvider = model;
                break;
            }

            return routeProvider?.Import(fileName);
        }
    }
}
