/*
 * Models one chart layer of a publication type. It combines the enabled and preview flags into a
 * Visibility for the UI and takes its colour from a theme brush chosen by its tier. The brush is
 * looked up in the constructor and again whenever UpdateTheme runs, after the layer registers
 * itself with AppThemeControlManager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Chartplanner.Helper.Utils;
using Chartplanner.Resources.Themes;
using Chartplanner.WpfUtils;

namespace Chartplanner.Model {
    public class PublicationLayer : ObservableBase, IThemeHandler {
        private readonly PublicationLayerTier _tier;
        private bool _isEnabled;
        private bool _isPreviewEnabled;
        private IAppThemeResourceManager _appThemeResourceManager { get; }

        public PublicationLayer(string name, PublicationType type, string code, PublicationLayerTier tier) {
            Name = name;
            Type = type;
            Code = code;
            _tier = tier;
            // The resource manager must be assigned before DetermineBrush runs, since the brush
            // lookup goes through it.
            _appThemeResourceManager = BaseFactory.ServeInstance<IAppThemeResourceManager>(() => new AppThemeResourceManager());
            SolidColorBrush = DetermineBrush();
            AppThemeControlManager.Register(this);
        }

        public void UpdateTheme() {
            SolidColorBrush = DetermineBrush();
        }

        /// <summary>
        /// Each of the six tiers maps to its own theme resource key, from Brush1 for Overview up to
        /// Brush6 for Berthing. Any other tier value throws ArgumentException, which also aborts
        /// the constructor. The cast throws if the resource is not a SolidColorBrush.
        /// </summary>
        private SolidColorBrush DetermineBrush() {
            switch (_tier) {
                case PublicationLayerTier.Overview:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush1");
                    
                case PublicationLayerTier.General:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush2");
                    
                case PublicationLayerTier.Coastal:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush3");
                    
                case PublicationLayerTier.Approach:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush4");
                    
                case PublicationLayerTier.Harbour:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush5");
                    
                case PublicationLayerTier.Berthing:
                    return (SolidColorBrush)_appThemeResourceManager.GetThemeBrushResource("ChartsTab.PublicationLayer.Brush6");
                    
                default:
                    throw new ArgumentException("Publication Layer Tier unknown");
            }
        }

        public string Name { get; private set; }
        public PublicationType Type { get; private set; }
        public string Code { get; private set; }
        public SolidColorBrush SolidColorBrush { get; private set; }
        public List<Publication> Publications { get; set; }

        /// <summary>
        /// Visibility depends on this flag, so a change notifies both properties. Setting the same
        /// value raises nothing.
        /// </summary>
        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                if (_isEnabled != value) {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                    RaisePropertyChanged("Visibility");
                }
            }
        }

        /// <summary>
        /// Previewing shows the layer without changing IsEnabled.
        /// </summary>
        public bool IsPreviewEnabled {
            get { return _isPreviewEnabled; }
            set {
                if (_isPreviewEnabled != value) {
                    _isPreviewEnabled = value;
                    RaisePropertyChanged("IsPreviewEnabled");
                    RaisePropertyChanged("Visibility");
                }
            }
        }

        /// <summary>
        /// Visible when the layer is enabled or being previewed; otherwise Collapsed, so the layer
        /// takes no layout space.
        /// </summary>
        public Visibility Visibility {
            get {
                if (_isEnabled || _isPreviewEnabled) {
                    return Visibility.Visible;
                } else {
                    return Visibility.Collapsed;
                }
            }
        }
    }
}
