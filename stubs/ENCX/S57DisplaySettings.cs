// Stand-in for the ENCX chart renderer SDK's display settings: depth, boolean, viewing-group and text-group settings, kept and written to / read from XML.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ENCX
{
    /// <summary>
    /// Groups of settings addressed by number (viewing groups, text groups).
    /// </summary>
    public class S57SettingGroups
    {
        internal readonly SortedDictionary<int, bool> Values = new SortedDictionary<int, bool>();
        internal readonly Dictionary<int, string> Descriptions = new Dictionary<int, string>();

        public bool this[int number]
        {
            get => Values.TryGetValue(number, out var value) && value;
            set => Values[number] = value;
        }

        internal XElement ToXml(string name, string itemName) =>
            new XElement(name, Values.Select(v => new XElement(itemName,
                new XAttribute("Number", v.Key),
                new XAttribute("Description", Descriptions.TryGetValue(v.Key, out var d) ? d : string.Empty),
                new XAttribute("Value", v.Value))));

        internal void Merge(XElement groups, string itemName)
        {
            if (groups == null)
            {
                return;
            }

            foreach (var item in groups.Elements(itemName))
            {
                var number = (int)item.Attribute("Number");
                Values[number] = (bool)item.Attribute("Value");
                Descriptions[number] = (string)item.Attribute("Description") ?? string.Empty;
            }
        }
    }

    public class S57DisplaySettings
    {
        private readonly S57SettingGroups _viewingGroups = new S57SettingGroups();

        public S57SettingGroups TextGroup { get; } = new S57SettingGroups();

        /// <summary>
        /// A viewing group by number.
        /// </summary>
        public bool this[int viewingGroup]
        {
            get => _viewingGroups[viewingGroup];
            set => _viewingGroups[viewingGroup] = value;
        }

        public int NumDepthZones { get; set; }
        public double SafetyDepthMetres { get; set; }
        public double SafetyContourMetres { get; set; }
        public double ShallowContourMetres { get; set; }
        public double DeepContourMetres { get; set; }
        public double VeryShallowContourMetres { get; set; }
        public double SlightlyShallowContourMetres { get; set; }
        public double SlightlyDeepContourMetres { get; set; }
        public double VeryDeepContourMetres { get; set; }
        public bool SymbolisedAreaBoundaries { get; set; }
        public bool FullLengthLightSectorLines { get; set; }
        public bool OverscaleIndicator { get; set; }
        public bool SimplifiedSymbols { get; set; }
        public bool IgnoreScamin { get; set; }
        public bool DeclutterOverlappingCells { get; set; }
        public bool ShowOverlappingCellAreas { get; set; }
        public bool HighlightDateDependent { get; set; }
        public bool ShowIsolatedDangersInShallowWater { get; set; }

        /// <summary>
        /// All settings as XML; setting it replaces the settings that the XML holds.
        /// </summary>
        public string XML
        {
            get
            {
                var root = new XElement("S57DisplaySettings",
                    ValueProperties().Select(p => new XElement(p.Name, System.Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture))),
                    _viewingGroups.ToXml("ViewingGroups", "ViewingGroup"),
                    TextGroup.ToXml("TextGroups", "TextGroup"));
                return new XDocument(root).ToString();
            }
            set
            {
                _viewingGroups.Values.Clear();
                TextGroup.Values.Clear();
                MergeXML(value);
            }
        }

        /// <summary>
        /// Takes over the settings that the XML holds and keeps the others.
        /// </summary>
        public void MergeXML(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            foreach (var property in ValueProperties())
            {
                var element = root.Element(property.Name);
                if (element != null)
                {
                    property.SetValue(this, System.Convert.ChangeType(element.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            _viewingGroups.Merge(root.Element("ViewingGroups"), "ViewingGroup");
            TextGroup.Merge(root.Element("TextGroups"), "TextGroup");
        }

        private IEnumerable<PropertyInfo> ValueProperties() =>
            GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0
                && (p.PropertyType == typeof(int) || p.PropertyType == typeof(double) || p.PropertyType == typeof(bool)));
    }
}
