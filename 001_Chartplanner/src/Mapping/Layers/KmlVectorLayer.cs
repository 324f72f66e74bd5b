/*
 * Draws the placemarks and ground overlays of a loaded KML or KMZ file as scaling vector visuals
 * and supplies the hit testing for them. It handles the same LoadKml and UnloadKml events as the
 * screen overlay layer, including unpacking a KMZ into the shared KML storage folder. Each loaded
 * file gets one QuadTreeNodeVisual with a child for every placemark and ground overlay; it is kept
 * in KmlVisuals under the requested URI and added to the layer's ScalingVectorContainerVisual.
 * TryGetTopVisualHitTestable hands out a KmlVectorTopVisualHitTestable built over this layer, and
 * the other TryGet methods return false.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Media;
using ChartplannerMapping.UserControls;
using ChartplannerMapping.Visuals;
using Chartplanner.Storage;
using Dalmefen.Helpers.Utils.Zip;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.HitTesting.HitTestables;
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;

#endregion

namespace Chartplanner.Mapping.Layers
{
    internal class KmlVectorLayer : ILayer
    {
        private readonly ScalingVectorContainerVisual _mappingContainerVisual;

        /// <summary>
        /// Public so the hit testable created in the constructor can reach the loaded visuals.
        /// Keyed by the absolute URI of the KML or KMZ file that was loaded.
        /// </summary>
        public SortedList<string, QuadTreeNodeVisual> KmlVisuals { get; } =
            new SortedList<string, QuadTreeNodeVisual>();

        readonly private ITopVisualHitTestable _topVisualHitTest;

        /// <summary>
        /// The hit testable is created last and receives this layer, so it works on the live
        /// KmlVisuals list. That list starts empty and changes with each load and unload.
        /// </summary>
        public KmlVectorLayer(MapView mapView, SuspensionManager suspensionManager, MappingEventManager mappingEventManager)
        {
            _mappingContainerVisual = new ScalingVectorContainerVisual( mapView, suspensionManager);
            mappingEventManager.LoadKml += OnLoadKml;
            mappingEventManager.UnloadKml += OnUnloadKml;
            _topVisualHitTest = new KmlVectorTopVisualHitTestable(this);
        }

        public ContainerVisual GetMappingContainerVisual()
        {
            return _mappingContainerVisual;
        }

        public bool TryGetPointHitTestable(out IPointHitTestable pointHitTestable)
        {
            pointHitTestable = null;
            return false;
        }

        public bool TryGetAreaHitTestable(out IAreaHitTestable areaHitTestable)
        {
            areaHitTestable = null;
            return false;
        }

        public bool TryGetRouteHitTestable(out HitTesting.Interfaces.IRouteHitTestable routeHitTestable)
        {
            routeHitTestable = null;
            return false;
        }

        public bool TryGetTopVisualHitTestable(out HitTesting.Interfaces.ITopVisualHitTestable topVisualHitTest)
        {
            topVisualHitTest = _topVisualHitTest;
            return true;
        }
        /// <summary>
        /// Follows the same steps as the screen overlay layer: unpack a KMZ, parse it, drop any
        /// earlier visual under the same key, then add a new one if the file has content. A KML
        /// with neither placemarks nor ground overlays leaves no entry behind.
        /// </summary>
        private void OnLoadKml(object sender, KmlEventArgs args)
        {
            var uri = args.Uri;
            QuadTreeNodeVisual quadTreeNodeVisual;
            
            if (Path.GetExtension(uri.AbsoluteUri).ToLower() == ".kmz")
            {
                // Both KML layers extract into this same folder in their own handlers. Deleting
                // the .kml files left there first keeps files from an earlier KMZ out of the
                // search below.
                string extractDirectory = Path.Combine(IO.StorageRootPath, "KML");
                if (Directory.Exists(extractDirectory))
                {
                    foreach (var oldKmlFile in Directory.GetFiles(extractDirectory, "*.kml"))
                    {
                        File.Delete(oldKmlFile);
                    }
                }

                var kmlExtract = new ZevenZipCompressFiles();
                kmlExtract.Extract(
                    uri.LocalPath,
                    extractDirectory);

                // If several .kml files are present, only the first one found is used; .kml files
                // left in the shared folder by earlier extractions are removed beforehand.
                var directoryFiles = Directory.GetFiles(extractDirectory, "*.kml");
                if (directoryFiles.Length > 0)
                {
                    // There is only one file to extract in our kmz
                    uri = new Uri(directoryFiles[0]);
                }
                else
                {
                    // As in the screen overlay layer, a KMZ without a .kml ends here with a
                    // message. Any visuals already loaded under this key are left in place.
                    var userInteractionFactory = new UserInteractionFactory();
                    IInformUser informUser = userInteractionFactory.InformUser;
                    var informUserRequest = new InformUserRequest
                    {
                        Title = "Show KML",
                        Message = $"Could not locate the .kml within {uri.AbsolutePath}"
                    };
                    informUser.Inform(informUserRequest);
                    return;
                }
            }

            var kml = new Kml(uri);
            // The key is the requested URI, so a KMZ is later unloaded by its archive URI, not by
            // the extracted file's path.
            string key = args.Uri.AbsoluteUri;

            RemoveKmlFromVisuals(key);

            // Only create if there are actually kml placemarks in the kml
            if (kml.Placemarks.Any() || kml.GroundOverlays.Any())
            {
                quadTreeNodeVisual = new QuadTreeNodeVisual(new Rect(new Size(1, 1)), 64);
                foreach (var placemark in kml.Placemarks)
                {
                    quadTreeNodeVisual.Children.Add(new KmlPlacemarkVisual(placemark));
                }

                foreach (var groundOverlay in kml.GroundOverlays)
                {
                    // Each ground overlay is a key/value entry. Its value feeds both a new
                    // KmlGroundOverlayControl and the visual that wraps that control.
                    var groundOverlayControl = new KmlGroundOverlayControl(groundOverlay.Value);
                    var kmlGroundOverlayVisual = new KmlGroundOverlayVisual(groundOverlay.Value, groundOverlayControl);
                    quadTreeNodeVisual.Children.Add(kmlGroundOverlayVisual);

                }

                KmlVisuals.Add(key, quadTreeNodeVisual);

                _mappingContainerVisual.Children.Add(quadTreeNodeVisual);
            }
            // Called even when nothing was added, so a reload that removed the old node without
            // replacing it still updates the container.
            _mappingContainerVisual.UpdateContainerVisuals();
        }

        private void OnUnloadKml(object sender, KmlEventArgs args)
        {
            RemoveKmlFromVisuals(args.Uri.AbsoluteUri);
        }

        /// <summary>
        /// Takes the node out of the container's children if it is there, then removes its key from
        /// KmlVisuals, which the hit testable reads. A URI that is not in the list does nothing.
        /// </summary>
        private void RemoveKmlFromVisuals(string absoluteUri)
        {
            if (KmlVisuals.ContainsKey(absoluteUri))
            {
                if (_mappingContainerVisual.Children.Contains(
                    KmlVisuals[absoluteUri]))
                {
                    _mappingContainerVisual.Children.Remove(
                        KmlVisuals[absoluteUri]);
                }

                KmlVisuals.Remove(absoluteUri);
            }
        }
    }
}
