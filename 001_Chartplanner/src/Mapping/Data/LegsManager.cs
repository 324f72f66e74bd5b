/*
 * Keeps the calculated legs and turn errors for the current route and recomputes them lazily.
 * MainModelChanged moves the RouteChanged subscription to the new model, and either event only
 * sets a dirty flag. RecalculateLegPointsList runs under a lock and rebuilds only when that flag
 * is set or MapSize has moved. It runs leg calculation, edge-case fixing and turn validation in
 * that order, so validation sees the fixed legs.
 */
using Chartplanner.Mapping.Calculators;
using Chartplanner.Mapping.Calculators.Models;
using Chartplanner.Mapping.EventArguments;
using Chartplanner.Mapping.Validators;
using Chartplanner.Mapping.Validators.Models;
using Chartplanner.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.Mapping.Data
{
    public class LegsManager
    {
        public List<CalculatedLeg> CalculatedLegs { get; private set; } = new List<CalculatedLeg>();
        /// <summary>
        /// Each read returns a new copy of the validator's list as it stood after the last
        /// recalculation.
        /// </summary>
        public List<TurnValidationError> TurnValidationErrors => new List<TurnValidationError>(_turnValidator.TurnValidationErrors);

        private readonly TurnValidator _turnValidator;
        private readonly MappingEventManager _mappingEventManager;
        private readonly MapView _mapView;

        private IMainModel _mainModel;
        private bool _needsRecalculation;
        private readonly object _calculationLock = new object();
        /// <summary>
        /// Starts at 0, so the first call with a non-zero MapSize counts as a scale change.
        /// </summary>
        private double _lastCalculatedScale;

        public LegsManager(MappingEventManager mappingEventManager, MapView mapView)
        {
            _turnValidator = new TurnValidator();
            _mappingEventManager = mappingEventManager;
            _mapView = mapView;

            _mappingEventManager.MainModelChanged += OnMainModelChanged;
        }

        private void OnMainModelChanged(object sender, MainModelEventArgs e)
        {
            // Unhooking the old monitor first stops a replaced model from marking this manager
            // dirty; a null model or monitor is skipped.
            if (_mainModel?.RouteChangeMonitor != null)
            {
                _mainModel.RouteChangeMonitor.RouteChanged -= OnRouteChanged;
            }

            _mainModel = e.MainModel;
            if (_mainModel?.RouteChangeMonitor != null)
            {
                _mainModel.RouteChangeMonitor.RouteChanged += OnRouteChanged;
            }

            _needsRecalculation = true;
        }

        private void OnRouteChanged(object sender, EventArgs e)
        {
            _needsRecalculation = true;
        }

        public void RecalculateLegPointsList()
        {
            lock (_calculationLock)
            {
                if (_mainModel == null)
                {
                    return;
                }

                var scale = _mapView.MapSize;

                // Check if scale has changed
                bool scaleChanged = Math.Abs(_lastCalculatedScale - scale) > 0.0001;
                // Changes under 0.0001 are ignored, e.g. going from 512 to 512.00005 triggers
                // nothing.
                if (!_needsRecalculation && !scaleChanged)
                {
                    return;
                }

                // Cast throws if any route leg is not a Leg.
                var legs = _mainModel.Route.Legs.Cast<Leg>().ToList();
                CalculatedLegs = LegsCalculator.CalculateLegPoints(legs, scale);
                LegsEdgeCaseCalculator.FixEdgeCases(CalculatedLegs, scale);

                _turnValidator.ValidateTurns(CalculatedLegs, _mappingEventManager);

                // Set only after every step succeeds; if one throws, the flag stays set and the
                // next call tries again.
                _needsRecalculation = false;
                _lastCalculatedScale = scale;
            }
        }
    }
}
