/*
 * Owns the map's active selection mode and switches between point, area, route and pick-report
 * modes. Each change raises SelectionModeChanged with the old and new mode. Every switch builds a
 * fresh mode object from the shared map view, mouse data, layer container and event manager. The
 * point and pick-report modes receive this controller so they can switch modes themselves.
 */
using System;
using Chartplanner.Mapping.Data;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Model;

namespace Chartplanner.Mapping.SelectionModes
{
    internal class SelectionModeController
    {
        public event EventHandler<SelectionModeChangedEventArgs> SelectionModeChanged;

        private readonly MapView _mapView;
        private readonly MouseData _mouseData;
        private readonly LayerContainer _layerContainer;
        private readonly MappingEventManager _mappingEventManager;

        /// <summary>
        /// Set later through SetMainModel. Route selection mode captures whatever value this holds
        /// when the mode is built, so SetMainModel must come first or the route mode receives null.
        /// </summary>
        private IMainModel _mainModel;
        private ISelectionMode _selectionMode;

        public SelectionModeController(MapView mapView, MouseData mouseData, 
            LayerContainer layerContainer, MappingEventManager mappingEventManager)
        {
            _mapView = mapView;
            _mouseData = mouseData;
            _layerContainer = layerContainer;
            _mappingEventManager = mappingEventManager;
            // Point selection is the starting mode. The field is assigned directly, so no
            // SelectionModeChanged is raised for it.
            _selectionMode = GetPointSelectionMode();
        }

        public void SetMainModel(IMainModel mainModel) => _mainModel = mainModel;

        public ISelectionMode SelectionMode
        {
            get => _selectionMode;
            set
            {
                // This is a reference comparison only. Every Set method creates a new instance, so
                // calling the same Set method twice still raises the event.
                if (_selectionMode == value)
                {
                    return;
                }

                var oldSelectionMode = _selectionMode;
                _selectionMode = value;
                SelectionModeChanged?.Invoke(this, new SelectionModeChangedEventArgs(oldSelectionMode, _selectionMode));
            }
        }

        public void SetRouteSelectionMode() =>
            SelectionMode = new RouteSelectionMode(_mainModel, _mapView, _mouseData, _layerContainer, _mappingEventManager);

        public void SetPointSelectionMode() => SelectionMode = GetPointSelectionMode();

        public void SetAreaSelectionMode() =>
            SelectionMode = new AreaSelectionMode(_mouseData, _layerContainer, _mappingEventManager);


        public void SetEncViewerPickReportSelectionMode() =>
            SelectionMode = new EncViewerPickReportSelectionMode(_mapView, _mouseData, this, _layerContainer,
                _mappingEventManager);

        private PointSelectionMode GetPointSelectionMode() =>
            new PointSelectionMode(_mapView, _mouseData, this, _layerContainer, _mappingEventManager);
    }
}
