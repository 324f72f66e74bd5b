/*
 * Wraps a contextual layer for the map. Name, description and a menu brush are copied from the
 * layer at construction. Two flags, IsEnabled and IsPreviewEnabled, decide a single Visibility
 * value, which is Visible when either flag is set. ContextualLayerPartMappingModel pairs each part
 * of the layer with its geometry, and its OnClick opens the first quoted href found in the part's
 * description.
 */
using Chartplanner.DbModel;
using Chartplanner.Mapping.Functions;
using Chartplanner.WpfUtils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Model
{
    public class ContextualLayerMapLayer:ObservableBase
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public ContextualLayer ContextualLayer { get; private set; }
        public SolidColorBrush SolidColorBrush { get; private set; }

        /// <summary>
        /// Visibility is derived only from the two flags, so it has no setter, and both flag
        /// setters raise a change for it. For example, IsEnabled false with IsPreviewEnabled true
        /// still gives Visible.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (!_isEnabled && !_isPreviewEnabled)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }


        private bool _isEnabled;
        private bool _isPreviewEnabled;
        public List<ContextualLayerPartMappingModel> ContextualLayerParts { get; set; } = new List<ContextualLayerPartMappingModel>();

        public ContextualLayerMapLayer(ContextualLayer type)
        {
            Name = type.Name;
            Description = type.Description;
            ContextualLayer = type;
            // ColorConverter parses the MenuColor text, so it must be a colour string that WPF
            // accepts, such as a named colour or a #RRGGBB value.
            SolidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(type.MenuColor));
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Notifications are raised only on a real change, so setting the same value twice
                // notifies once. Visibility is raised as well because its getter reads this flag.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                    RaisePropertyChanged("Visibility");
                }
            }
        }

        public bool IsPreviewEnabled
        {
            get
            {
                return _isPreviewEnabled;
            }
            set
            {
                // This follows the same rule as IsEnabled: any change to either flag can flip
                // Visibility, so both notifications are needed.
                if (_isPreviewEnabled != value)
                {
                    _isPreviewEnabled = value;
                    RaisePropertyChanged("IsPreviewEnabled");
                    RaisePropertyChanged("Visibility");
                }
            }
        }
    }

    public class ContextualLayerPartMappingModel
    {
        public ContextualLayerPartMappingModel(ContextualLayerPart contextualLayerPart, Geometry geometry)
        {
            ContextualLayerPart = contextualLayerPart;
            Geometry = geometry;
        }
        public Geometry Geometry { get; set; }
        public ContextualLayerPart ContextualLayerPart { get; set; }
        //Html Part --->
        internal void OnClick()
        {
            // The Contains check skips descriptions with no href at all. Null or empty
            // descriptions open nothing.
            if (!string.IsNullOrEmpty(ContextualLayerPart.Description) && ContextualLayerPart.Description.Contains("href"))
            {
                // Takes the text after the first href=" (6 characters); if href appears without ="
                // nothing is opened.
                var hrefIndex = ContextualLayerPart.Description.IndexOf("href=\"");
                if (hrefIndex < 0)
                    return;
                var startIndex = hrefIndex + 6;
                var subString = ContextualLayerPart.Description.Substring(startIndex);
                // Cuts at the next quote, so the URL is the attribute value; with no closing
                // quote nothing is opened.
                var quoteIndex = subString.IndexOf('"');
                if (quoteIndex < 0)
                    return;
                // Remove keeps only the text before the closing quote. For the text a
                // href="page.htm" b, this leaves page.htm, which is passed to ShowHtml.Show.
                var openUrl = subString.Remove(quoteIndex);
                ShowHtml.Show(openUrl);
            }
        }
        //<---- Html Part
    }
}
