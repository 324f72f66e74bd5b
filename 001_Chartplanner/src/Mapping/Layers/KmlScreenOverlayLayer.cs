/*
 * Shows the ScreenOverlays of a loaded KML or KMZ file as visuals fixed to the screen, and removes
 * them again on request. The constructor subscribes to the LoadKml and UnloadKml events. Loading a
 * KMZ first unpacks it into a shared storage folder and then reads the first .kml found there.
 * Each loaded file gets one ContainerVisual with one KmlScreenOverlayVisual per overlay; it is
 * stored in a list under the requested URI and added as a child of the layer's
 * ScreenOverlayContainerVisual. Each TryGet method returns false with a null result, so the layer
 * takes no part in hit testing.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using Chartplanner.Mapping.HitTesting.Interfaces;
using Chartplanner.Mapping.Visuals.ContainerVisuals;
using Chartplanner.Model;

#endregion

namespace Chartplanner.Mapping.Layers
{
    internal class KmlScreenOverlayLayer : ILayer
    {
        private readonly ScreenOverlayContainerVisual _mappingContainerVisual;
        private readonly MapView _mapView;

        /// <summary>
        /// Key is the absolute URI of the file that was requested. For a KMZ that is the archive,
        /// not the extracted file.
        /// </summary>
        private readonly SortedList<string, ContainerVisual> _kmlScreenOverlayVisuals =
            new SortedList<string, ContainerVisual>();

        /// <summary>
        /// The layer learns of files only through these two events, so its visuals change only when
        /// MappingEventManager raises LoadKml or UnloadKml.
        /// </summary>
        public KmlScreenOverlayLayer(MapView mapView, SuspensionManager suspensionManager, MappingEventManager mappingEventManager)
        {
            _mapView = mapView;
            _mappingContainerVisual = new ScreenOverlayContainerVisual( _mapView,suspensionManager);
            mappingEventManager.LoadKml += OnLoadKml;
            mappingEventManager.UnloadKml += OnUnloadKml;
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
            topVisualHitTest = null;
            return false;
        }

        /// <summary>
        /// Loading a file that is already loaded replaces its visuals rather than adding a second
        /// set. This works because the old entry for the key is removed before a new one is added;
        /// SortedList.Add would otherwise throw on the duplicate key.
        /// </summary>
        private void OnLoadKml(object sender, KmlEventArgs args)
        {
            var uri = args.Uri;
            ContainerVisual containerVisual;

            // The extension is lowercased before the check, so "chart.KMZ" is also treated as an
            // archive. Any other extension goes to Kml unchanged.
            if (Path.GetExtension(uri.AbsoluteUri).ToLower() == ".kmz")
            {
                // Every KMZ is extracted into the same shared folder. Any .kml left there from an
                // earlier extraction is deleted first so it cannot match the search below.
                string extractDirectory = Path.Combine(IO.StorageRootPath, "KML");
                if (Directory.Exists(extractDirectory))
                {
                    foreach (var staleKmlFile in Directory.GetFiles(extractDirectory, "*.kml"))
                    {
                        File.Delete(staleKmlFile);
                    }
                }
                var kmlExtract = new ZevenZipCompressFiles();
                kmlExtract.Extract(
                    uri.LocalPath,
                    extractDirectory);

                var directoryFiles = Directory.GetFiles(extractDirectory, "*.kml");
                if (directoryFiles.Length > 0)
                {
                    // There is only one file to extract in our kmz
                    uri = new Uri(directoryFiles[0]);
                }
                else
                {
                    // When the archive yields no .kml, the user is told and the method returns
                    // before RemoveKmlFromVisuals, so visuals already loaded under this key stay
                    // on the map.
                    var userInteractionFactory = new UserInteractionFactory();
                    IInformUser informUser = userInteractionFactory.InformUser;
                    var informUserRequest = new InformUserRequest
                    {
                        Title = "Show Kml",
                        Message = $"Could not locate the kml within {uri.AbsolutePath}"
                    };
                    informUser.Inform(informUserRequest);
                    return;
                }
            }

            var kml = new Kml(uri);
            // The key comes from args.Uri, not from uri, so for a KMZ it is the archive's URI.
            // OnUnloadKml must be raised with that same URI to find the entry.
            string key = args.Uri.AbsoluteUri;

            RemoveKmlFromVisuals(key);

            // Only create if there are actually kml ScreenOverlays in the kml
            if (kml.ScreenOverlays.Any())
            {
                containerVisual = new ContainerVisual();
                foreach (var screenOverlay in kml.ScreenOverlays.Values)
                {
                    containerVisual.Children.Add(
                        new KmlScreenOverlayVisual(screenOverlay, _mapView.RenderSize, new Size(55, 55)));
                }

                _kmlScreenOverlayVisuals.Add(key, containerVisual);
                _mappingContainerVisual.Children.Add(containerVisual);
            }
            // Runs whether or not a visual was added, so it also follows a reload that dropped the
            // old visual and found no overlays.
            _mappingContainerVisual.UpdateContainerVisuals();
        }

        private void OnUnloadKml(object sender, KmlEventArgs args)
        {
            RemoveKmlFromVisuals(args.Uri.AbsoluteUri);
        }

        /// <summary>
        /// Takes the file's visual out of the layer's children if it is there, then drops its list
        /// entry. A URI that is not in the list is ignored.
        /// </summary>
        private void RemoveKmlFromVisuals(string absoluteUri)
        {
            if (_kmlScreenOverlayVisuals.ContainsKey(absoluteUri))
            {
                if (_mappingContainerVisual.Children.Contains(
                    _kmlScreenOverlayVisuals[absoluteUri]))
                {
                    _mappingContainerVisual.Children.Remove(
                        _kmlScreenOverlayVisuals[absoluteUri]);
                }
                
                _kmlScreenOverlayVisuals.Remove(absoluteUri);
            }
        }
    }
}
