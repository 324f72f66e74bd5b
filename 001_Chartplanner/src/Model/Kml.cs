/*
 * Loads a KML document from a URI and turns its elements into model objects for drawing: styles,
 * placemarks, ground overlays and screen overlays. The Kml constructor loads the XML, and ParseKml
 * then walks the tree, flattening kml, Document and Folder nesting into flat collections. Styles
 * are appended in document order to one list. Each Feature searches that list when it is
 * constructed, so a feature can only resolve styles that appear before it. ColorStyle supplies the
 * brush shared by the icon, label, line and polygon styles. IconStyle turns the image size, scale
 * and hotspot into a drawing size and anchor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Chartplanner.Helper.Utils.Web;

namespace Chartplanner.Model {
    class Kml {
        public Dictionary<string, string> sqlGeometries = new Dictionary<string, string>();
        /// <summary>
        /// The stream from OurWebClient.OpenRead is loaded whole into an XmlDocument before any
        /// parsing, and malformed XML makes Load throw, so no Kml is built.
        /// </summary>
        public Kml(Uri uri) {
            var document = new XmlDocument();
            
            var ocm = new OurWebClient();
            document.Load(ocm.OpenRead(uri));

            // With no root element the constructor returns here, before Styles, Placemarks and the
            // overlay lists are created, so they remain null.
            if (document.DocumentElement == null)
            {
                return;
            }

            // A default Style with Id Default sits first in the list. Feature falls back to it
            // when no styleUrl matches, and List.Find returns it ahead of any parsed style that
            // uses the same id.
            Styles = new List<Style>
            {
                new Style()
            };
            Placemarks = new List<Placemark>();
            GroundOverlays = new SortedList<int, GroundOverlay>();
            ScreenOverlays = new SortedList<int, ScreenOverlay>();

            // Parsing starts at the root's children, so the root element itself is not matched
            // against the branches in ParseKml.
            ParseKml(document.DocumentElement.ChildNodes, uri);
        }

        /// <summary>
        /// Recurses through the tree. kml, Document and Folder only recurse, so folder grouping is
        /// lost and every feature lands in one flat collection. kml is matched with exact case and
        /// the other names in any case; unrecognized elements and their subtrees are skipped.
        /// </summary>
        private void ParseKml(XmlNodeList childNodes, Uri uri) {
            for (var i = 0; i < childNodes.Count; i++) {
                if (childNodes[i].Name == "kml"){
                    ParseKml(childNodes[i].ChildNodes, uri);
                } else if (childNodes[i].Name.ToLower() == "document" || childNodes[i].Name.ToLower() == "folder") {
                    ParseKml(childNodes[i].ChildNodes, uri);
                } else if (childNodes[i].Name.ToLower() == "style") {
                    // A style is added at the point where it appears, so features earlier in the
                    // file cannot refer to it.
                    Styles.Add(new Style(childNodes[i], uri));
                } else if (childNodes[i].Name.ToLower() == "placemark") {
                    var placemark = new Placemark(childNodes[i], Styles, uri);
                    
                    Placemarks.Add(placemark);
                } else if (childNodes[i].Name.ToLower() == "groundoverlay") {
                    var groundOverlay = new GroundOverlay(childNodes[i], Styles, uri);
                    // A colliding draw order is moved up to the next free key, so no overlay is
                    // lost and the SortedList keeps overlays in drawing order. For example, three
                    // overlays with DrawOrder 0 get keys 0, 1 and 2, and a later one with
                    // DrawOrder 1 gets 3. Equal orders keep document order.
                    var order = groundOverlay.DrawOrder;
                    while (GroundOverlays.ContainsKey(order)) {
                        order++;
                    }
                    GroundOverlays.Add(order, groundOverlay);
                } else if (childNodes[i].Name.ToLower() == "screenoverlay") {
                    // Screen overlays use the same key bumping as ground overlays, in their own
                    // list.
                    var screenOverlay = new ScreenOverlay(childNodes[i], Styles, uri);
                    var order = screenOverlay.DrawOrder;
                    while (ScreenOverlays.ContainsKey(order)) {
                        order++;
                    }
                    ScreenOverlays.Add(order, screenOverlay);
                }
            }
        }

        public string Name { get; set; }
        public List<Style> Styles { get; private set; }
        public List<Placemark> Placemarks { get; private set; }
        public SortedList<int, GroundOverlay> GroundOverlays { get; private set; }
        public SortedList<int, ScreenOverlay> ScreenOverlays { get; private set; }
    }

    /// <summary>
    /// Holds a named bundle of the four sub-styles. Each sub-style starts as its default and is
    /// replaced by the matching child element, and a later element of the same kind overrides an
    /// earlier one. Names match in any case, and a style without an id attribute keeps a null Id.
    /// </summary>
    class Style {
        public Style(XmlNode style, Uri uri) {
            IconStyle = new IconStyle();
            LabelStyle = new LabelStyle();
            LineStyle = new LineStyle();
            PolyStyle = new PolyStyle();

            if (style.Attributes != null) {
                for (int i = 0; i < style.Attributes.Count; i++) {
                    if (style.Attributes[i].Name.ToLower() == "id") {
                        Id = style.Attributes[i].Value;
                    }
                }
            }

            for (int i = 0; i < style.ChildNodes.Count; i++) {
                if (style.ChildNodes[i].Name.ToLower() == "iconstyle") {
                    IconStyle = new IconStyle(style.ChildNodes[i], uri);
                } else if (style.ChildNodes[i].Name.ToLower() == "labelstyle") {
                    LabelStyle = new LabelStyle(style.ChildNodes[i]);
                } else if (style.ChildNodes[i].Name.ToLower() == "linestyle") {
                    LineStyle = new LineStyle(style.ChildNodes[i]);
                } else if (style.ChildNodes[i].Name.ToLower() == "polystyle") {
                    PolyStyle = new PolyStyle(style.ChildNodes[i]);
                }
            }
        }

        /// <summary>
        /// This parameterless form is the built-in fallback that Kml puts first in its Styles list.
        /// </summary>
        public Style() {
            Id = "Default";
            IconStyle = new IconStyle();
            LabelStyle = new LabelStyle();
            LineStyle = new LineStyle();
            PolyStyle = new PolyStyle();
        }

        public string Id { get; private set; }

        public IconStyle IconStyle { get; private set; }

        public LabelStyle LabelStyle { get; private set; }

        public LineStyle LineStyle { get; private set; }

        public PolyStyle PolyStyle { get; private set; }
    }

    /// <summary>
    /// Base for the sub-styles that carry a colour. Brushes.DarkBlue is cloned because the shared
    /// brush is frozen and its Opacity cannot be set; freezing the copy makes it immutable.
    /// </summary>
    class ColorStyle {
        protected ColorStyle() {
            Brush = Brushes.DarkBlue.Clone();
            Brush.Opacity = 0.25;
            Brush.Freeze();
        }

        protected ColorStyle(XmlNode item) {
            Brush = Brushes.DarkBlue.Clone();
            Brush.Opacity = 0.25;
            Brush.Freeze();

            // A color element replaces the default brush. The new brush has full opacity, so its
            // transparency comes only from the alpha digits, and with several color elements the
            // last one wins.
            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "color") {
                    var colorRaw = item.ChildNodes[i].InnerText;
                    // The eight hex digits are read in text order as alpha, blue, green, red, so
                    // 80FF0000 gives half-opaque blue. Text shorter than eight characters makes
                    // Substring throw.
                    Brush =
                        new SolidColorBrush(Color.FromArgb(Convert.ToByte(colorRaw.Substring(0, 2), 16),
                            Convert.ToByte(colorRaw.Substring(6, 2), 16),
                            Convert.ToByte(colorRaw.Substring(4, 2), 16),
                            Convert.ToByte(colorRaw.Substring(2, 2), 16)));
                    Brush.Freeze();
                }
            }
        }

        public SolidColorBrush Brush { get; private set; }
    }

    /// <summary>
    /// Describes the pin image for a point, its scale and its hotspot, from which Size and
    /// LowerLeftAnchorPoint are computed for drawing. Both constructors start from the bundled pin
    /// images, scale 1 and a 0,0 hotspot in fraction units.
    /// </summary>
    class IconStyle : ColorStyle {
        public IconStyle() {
            Scale = 1;
            Image = BitmapFrame.Create(new Uri("Resources\\Images\\pin.png", UriKind.Relative));
            HighlightedImage = BitmapFrame.Create(new Uri("Resources\\Images\\pinred.png", UriKind.Relative));
            HotSpot = new System.Windows.Point(0, 0);
            XUnit = OffsetUnit.Fraction;
            YUnit = OffsetUnit.Fraction;
        }

        public IconStyle(XmlNode item, Uri uri)
            : base(item) {
            Scale = 1;
            Image = BitmapFrame.Create(new Uri("Resources\\Images\\pin.png", UriKind.Relative));
            HighlightedImage = BitmapFrame.Create(new Uri("Resources\\Images\\pinred.png", UriKind.Relative));
            HotSpot = new System.Windows.Point(0, 0);
            XUnit = OffsetUnit.Fraction;
            YUnit = OffsetUnit.Fraction;

            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "scale") {
                    Scale = float.Parse(item.ChildNodes[i].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                } else if (item.ChildNodes[i].Name.ToLower() == "icon") {
                    for (int j = 0; j < item.ChildNodes[i].ChildNodes.Count; j++) {
                        if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "href") {
                            var iconPath = item.ChildNodes[i].ChildNodes[j].InnerText;

                            // The href is resolved against the KML document's URI. A relative
                            // icons/a.png beside a document in a maps folder becomes
                            // maps/icons/a.png under the same base, and an absolute href is kept
                            // as is. Assigning Uri replaces Image at once, while HighlightedImage
                            // stays the bundled red pin.
                            var completePath = new Uri(uri, iconPath);
                            Uri = completePath;
                        }
                    }
                } else if (item.ChildNodes[i].Name.ToLower() == "hotspot") {
                    double x = 0;
                    double y = 0;
                    string xUnits = "fraction";
                    string yUnits = "fraction";
                    // The attributes x, y, xunits and yunits are read in any order, and both units
                    // default to fraction. The unit mapping and the HotSpot assignment run after
                    // each attribute, so the values after the last attribute are the ones kept. A
                    // unit string other than fraction, pixels or insetpixels leaves the earlier
                    // unit in place.
                    for (int j = 0; j < item.ChildNodes[i].Attributes.Count; j++) {
                        if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "x") {
                            x = double.Parse(item.ChildNodes[i].Attributes[j].Value,
                                System.Globalization.CultureInfo.InvariantCulture);
                        } else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "y") {
                            y = double.Parse(item.ChildNodes[i].Attributes[j].Value,
                                System.Globalization.CultureInfo.InvariantCulture);
                        } else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "xunits") {
                            xUnits = item.ChildNodes[i].Attributes[j].Value.ToLower();
                        } else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "yunits") {
                            yUnits = item.ChildNodes[i].Attributes[j].Value.ToLower();
                        }

                        if (xUnits == "fraction") {
                            XUnit = OffsetUnit.Fraction;
                        } else if (xUnits == "pixels") {
                            XUnit = OffsetUnit.Pixels;
                        } else if (xUnits == "insetpixels") {
                            XUnit = OffsetUnit.InsetPixels;
                        }

                        if (yUnits == "fraction") {
                            YUnit = OffsetUnit.Fraction;
                        } else if (yUnits == "pixels") {
                            YUnit = OffsetUnit.Pixels;
                        } else if (yUnits == "insetpixels") {
                            YUnit = OffsetUnit.InsetPixels;
                        }

                        HotSpot = new System.Windows.Point(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Setting Uri loads the image immediately through BitmapFrame.Create; the property has no
        /// getter.
        /// </summary>
        private Uri Uri { set { Image = BitmapFrame.Create(value); } }

        public ImageSource Image { get; set; }

        public ImageSource HighlightedImage { get; set; }

        private float Scale { get; set; }

        /// <summary>
        /// Fits the image into a 24 by 24 box while keeping its aspect ratio, then multiplies by
        /// Scale. A 48 by 32 image becomes 24 by 16, or 36 by 24 with scale 1.5. A 20 by 60 image
        /// fails only the height test and becomes 8 by 24. Images smaller than the box are not
        /// enlarged.
        /// </summary>
        public System.Windows.Size Size {
            get {
                double x = Image.Width;
                double y = Image.Height;

                if (x > 24) {
                    double factor = x / 24;
                    x = 24;
                    y = y / factor;
                }

                if (y > 24) {
                    double factor = y / 24;
                    y = 24;
                    x = x / factor;
                }

                return new System.Windows.Size(x * Scale, y * Scale);
            }
        }

        private OffsetUnit XUnit { get; set; }

        private OffsetUnit YUnit { get; set; }

        private System.Windows.Point HotSpot { get; set; }

        /// <summary>
        /// Turns the hotspot into an offset according to its unit. Fraction returns the hotspot
        /// value unchanged. InsetPixels subtracts it from the size, so width 24 with x 4 gives 20.
        /// Pixels multiplies the size by it, and for Y subtracts that product from the height, so
        /// height 24 with y 0.25 gives 18.
        /// </summary>
        public System.Windows.Point LowerLeftAnchorPoint {
            get {
                return new System.Windows.Point {
                    X = XUnit == OffsetUnit.Fraction ? HotSpot.X : XUnit == OffsetUnit.InsetPixels ? Size.Width - HotSpot.X : Size.Width * HotSpot.X,
                    Y = YUnit == OffsetUnit.Fraction
                        ? HotSpot.Y
                        : YUnit == OffsetUnit.InsetPixels ? Size.Height - HotSpot.Y : (Size.Height - Size.Height * HotSpot.Y)
                };
            }
        }
    }

    /// <summary>
    /// A style without a LabelStyle element keeps scale 0. One read from XML starts at 1 and takes
    /// any scale child, parsed with the invariant culture, so a decimal point is expected.
    /// </summary>
    class LabelStyle : ColorStyle {
        public LabelStyle() {
            Scale = 0;
        }

        public LabelStyle(XmlNode item)
            : base(item) {
            Scale = 1;

            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "scale") {
                    Scale = float.Parse(item.ChildNodes[i].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        public float Scale { get; private set; }
    }

    /// <summary>
    /// Without a LineStyle element the width is 1; when the element is present the width starts at
    /// 10 and a width child overrides it.
    /// </summary>
    class LineStyle : ColorStyle {
        public LineStyle() {
            Width = 1;
        }

        public LineStyle(XmlNode item) : base(item) {
            Width = 10;

            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "width") {
                    Width = float.Parse(item.ChildNodes[i].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private float Width { get; set; }

        /// <summary>
        /// Each read builds a new Pen from the current brush and width.
        /// </summary>
        public System.Windows.Media.Pen Pen {
            get {
                return new System.Windows.Media.Pen(Brush, Width);
            }
        }
    }

    class PolyStyle : ColorStyle {
        public PolyStyle() {
            Fill = true;
            Outline = true;
        }

        /// <summary>
        /// fill and outline must be integer text: 1 gives true and any other integer gives false,
        /// while non-numeric text makes int.Parse throw. Both default to true when absent.
        /// </summary>
        public PolyStyle(XmlNode item) : base(item) {
            Fill = true;
            Outline = true;

            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "fill") {
                    Fill = int.Parse(item.ChildNodes[i].InnerText) == 1;
                } else if (item.ChildNodes[i].Name.ToLower() == "outline") {
                    Outline = int.Parse(item.ChildNodes[i].InnerText) == 1;
                }
            }
        }

        public bool Fill { get; private set; }

        public bool Outline { get; private set; }
    }

    /// <summary>
    /// Shared parsing for placemarks and overlays: name, description, style reference and id. The
    /// style is resolved once here against the list as it stands, so styles parsed later in the
    /// document are not seen.
    /// </summary>
    abstract class Feature {
        public Feature(XmlNode item, List<Style> styles, Uri documentUri) {
            DocumentUri = documentUri;
            Style = styles.Find(s => s.Id == "Default");
            for (int i = 0; i < item.ChildNodes.Count; i++) {
                if (item.ChildNodes[i].Name.ToLower() == "name") {
                    Name = item.ChildNodes[i].InnerText;
                } else if (item.ChildNodes[i].Name.ToLower() == "styleurl") {
                    // Every # is removed, so #red looks up the style with Id red. The first match
                    // wins, and an unmatched reference keeps the style chosen so far, which starts
                    // as Default.
                    var id = item.ChildNodes[i].InnerText.Replace("#", "");
                    foreach (var style in styles) {
                        if (style.Id == id) {
                            Style = style;
                            break;
                        }
                    }
                } else if (item.ChildNodes[i].Name.ToLower() == "description") {
                    Description = item.ChildNodes[i].InnerText;
                }
            }
            if (item.Attributes != null) {
                for (int i = 0; i < item.Attributes.Count; i++) {
                    if (item.Attributes[i].Name.ToLower() == "id") {
                        Id = item.Attributes[i].Value;
                    }
                }
            }
        }

        public Uri DocumentUri { get; private set; }

        public string Id { get; private set; }

        public string Name { get; private set; }

        private string _description;
        /// <summary>
        /// With no description element, the text falls back to Name, then Id, then an empty string.
        /// Otherwise CDATA markers are stripped and relative href values are made absolute against
        /// the folder of the document.
        /// </summary>
        public string Description {
            get {
                if (_description == null) {
                    return Name == null ? Id == null ? "" : Id : Name;
                } else {
                    var result = _description.Replace("<![CDATA[", "").Replace("]]>", "");
                    try {
                        // Resolving a single dot against the document URI drops the file name,
                        // which gives the folder that relative links are resolved from.
                        var sourceUri = new Uri(DocumentUri, ".");
                        var hrefstart = result.IndexOf("href=", 0);
                        while (hrefstart > 0) {
                            // Skips href= and the opening quote. The closing quote is the next
                            // occurrence of whichever quote character came before the value, so
                            // single and double quotes both work.
                            var start = hrefstart + 6;
                            var end = result.IndexOf(result[start - 1], start);
                            var sourceString = result.Substring(start, end - start);
                            Uri sourceFinalUri;
                            // Only values that are not absolute URIs are rewritten. string.Replace
                            // changes every occurrence of the value in the text, and %23 is turned
                            // back into # so fragments keep working.
                            if (!Uri.TryCreate(sourceString, UriKind.Absolute, out sourceFinalUri)) {
                                result = result.Replace(sourceString, new Uri(sourceUri, sourceString).AbsoluteUri.Replace("%23", "#"));
                            }

                            hrefstart = result.IndexOf("href=", end);
                        }
                    } catch (Exception) {

                        return result;
                    }

                    return result;
                }
            }
            private set {
                _description = value;
            }
        }

        public Style Style { get; private set; }
    }
}
