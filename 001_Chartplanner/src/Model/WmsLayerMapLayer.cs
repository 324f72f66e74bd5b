/*
 * Wraps a WMS layer for the map menu. Name, description and a brush parsed from the layer's
 * MenuColor are copied at construction. The single IsEnabled flag drives Visibility, and
 * ColorConverter requires MenuColor to be a colour string that WPF accepts.
 */
using Chartplanner.DbModel;
using Chartplanner.WpfUtils;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Model
{
    public class WmsLayerMapLayer : ObservableBase
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public WmsLayer WmsLayer { get; private set; }
        public SolidColorBrush SolidColorBrush { get; private set; }

        public Visibility Visibility
        {
            get
            {
                // Visibility is Collapsed whenever IsEnabled is false. Unlike
                // ContextualLayerMapLayer, there is no preview flag that could keep the layer
                // visible.
                if (!_isEnabled)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        private bool _isEnabled;

        public WmsLayerMapLayer(WmsLayer layer)
        {
            Name = layer.Name;
            Description = layer.Description;
            WmsLayer = layer;
            SolidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(layer.MenuColor));
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // A notification is raised only on a real change. Visibility is raised too because
                // its getter reads this flag.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                    RaisePropertyChanged("Visibility");
                }
            }
        }
    }
}
