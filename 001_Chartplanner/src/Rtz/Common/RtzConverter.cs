/*
 * Converts routes both ways between the chartplanner model and RTZ objects, which subclasses
 * supply through the abstract factory methods. Import builds model waypoints in order, taking
 * speed and leg type from the RTZ leg stored on the following waypoint, copies leg attributes onto
 * the model legs and sets the ETD to the earliest scheduled departure. The imported RTZ route and
 * waypoints stay attached to the model, and export copies their data first and then writes current
 * model values over it. Export ends by replacing the schedules with one calculated schedule built
 * from the route ETD and waypoint ETAs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.Rtz.Common.Models;
using ILeg = Chartplanner.Rtz.Common.Models.ILeg;
using IWaypoint = Chartplanner.Rtz.Common.Models.IWaypoint;

namespace Chartplanner.Rtz.Common;

public abstract class RtzConverter
{
    /// <summary>
    /// RTZ version fixed at construction, V1_0 unless a subclass passes another.
    /// </summary>
    protected readonly RtzVersion Version;

    protected RtzConverter(RtzVersion version = RtzVersion.V1_0)
    {
        Version = version;
    }

    #region abstract functions

    /// <summary>
    /// Factories through which each subclass supplies its own RTZ objects; every RTZ object this
    /// class builds on export is created here, and CopyExtensions yields the extensions object
    /// placed on each target element.
    /// </summary>
    protected abstract IRtzRoute CreateRoute(string routeName);
    protected abstract IWaypoint CreateWaypoint(int id, decimal latitude, decimal longitude);
    protected abstract ILeg CreateLeg(GeometryType geometryType);
    protected abstract IRouteInfo CreateRouteInfo();
    protected abstract IWaypoints CreateWaypoints();
    protected abstract ISchedules CreateSchedules();
    protected abstract IDefaultWaypoint CreateDefaultWaypoint();
    protected abstract ISchedule CreateSchedule(uint id, string name);
    protected abstract IManual CreateManual();
    protected abstract ICalculated CreateCalculated();
    protected abstract IExtensions CopyExtensions(IExtensions sourceExtensions);
    protected abstract IScheduleElement CreateScheduleElement();

    #endregion

    /// <summary>
    /// Throws on a null route; an RTZ route with no waypoint list still yields a model route
    /// carrying the ETD and the imported route.
    /// </summary>
    public IRoute ConvertToRoute(IRtzRoute rtzRoute)
    {
        if (rtzRoute == null) throw new ArgumentNullException(nameof(rtzRoute));

        IRoute route = Chartplanner.Model.Route.Create();
        // Kept so ConvertToRtzRoute can carry route info, extensions and default-waypoint data
        // back out on export.
        route.ImportedRtzRoute = rtzRoute;   
        
        // The ETD is set only when some schedule element has one; otherwise the model route keeps
        // its own value.
        DateTime? etd = ExtractEtdFromSchedules(rtzRoute);
        if (etd.HasValue)
        {
            route.ETD = etd.Value;
        }

        List<IWaypoint>? rtzWaypoints = rtzRoute.Waypoints?.WaypointList?.ToList();

        if (rtzWaypoints == null)
            return route;

        // RTZ stores a leg on the waypoint where it ends, while the model keeps speed and leg type
        // on the waypoint where it starts, so waypoint i reads the leg of waypoint i + 1; the last
        // waypoint gets the vessel default speed and a rhumb line.
        for (int i = 0; i < rtzWaypoints.Count; i++)
        {
            IWaypoint waypoint = rtzWaypoints[i];
            IPosition position = waypoint.Position;
            double speed = VesselSettingsManager.GetSetting(v => v.DefaultSpeed);
            if (i < rtzWaypoints.Count - 1)
            {
                IWaypoint nextWaypoint = rtzWaypoints[i + 1];
                // Prefers SpeedMax, then SpeedMin, then the default; e.g. a next leg with only
                // SpeedMin 8 gives 8.
                speed = ExtractSpeedFromRtzLeg(nextWaypoint);
            }

            LegType legType = LegType.RhumbLine;
            if (i < rtzWaypoints.Count - 1 && rtzWaypoints[i + 1].Leg is not null)
            {
                // Only an orthodrome maps to a great circle; a missing geometry type becomes a
                // rhumb line.
                legType = ConvertGeometryType(rtzWaypoints[i + 1].Leg!.GeometryType);
            }

            // Point X is longitude and Y latitude; ConvertSingleWaypoint reads them back the same
            // way.
            Chartplanner.Model.Waypoint cpWaypoint = new Chartplanner.Model.Waypoint(
                new Point((double) position.Longitude, (double) position.Latitude), 
                legType, 
                speed)
            {
                // The imported waypoint is kept so export can restore its name, radius, extensions
                // and leg data.
                Id = (int) waypoint.Id,
                ImportedRtzWaypoint = waypoint
            };
            
            // A blank RTZ name leaves the model waypoint's Name as constructed.
            string? waypointName = waypoint.Name;
            if (!string.IsNullOrWhiteSpace(waypointName))
            {
                cpWaypoint.Name = waypointName;
            }

            if (waypoint.Radius.HasValue)
            {
                cpWaypoint.TurnRadius = waypoint.Radius.Value;
            }
            
            if (waypoint.Revision.HasValue)
            {
                cpWaypoint.Revision = (int) waypoint.Revision.Value;
            }

            route.Waypoints.Add(cpWaypoint);
        }
        
        // Runs once all waypoints are in place; it matches the leg on RTZ waypoint i + 1 to model
        // leg i and skips indexes route.Legs does not have.
        CopyRtzLegPropertiesToCpModelLegs(rtzWaypoints, route);
        
        return route;
    }

    /// <summary>
    /// Throws on a null route. Imported data is copied first so the later steps can write current
    /// model values over it, and the given name replaces the copied route name whenever route info
    /// exists.
    /// </summary>
    public IRtzRoute ConvertToRtzRoute(IRoute route, string routeName)
    {
        if (route == null) throw new ArgumentNullException(nameof(route));

        IRtzRoute rtzRoute = CreateRoute(routeName);
        if (route.ImportedRtzRoute is not null)
        {
            CopyImportedRouteData(route.ImportedRtzRoute, rtzRoute);
            if (rtzRoute.RouteInfo is not null)
            {
                rtzRoute.RouteInfo.RouteName = routeName;
            }
        }
        
        ConvertWaypoints(route, rtzRoute);

        // Runs last and replaces whatever Schedules the target holds with a single calculated
        // schedule.
        GenerateSchedulesFromCalculatedEtas(route, rtzRoute);

        return rtzRoute;
    }

    /// <summary>
    /// Copies route info, route extensions, the default waypoint and the waypoints extensions; the
    /// individual waypoints are filled in later by ConvertWaypoints.
    /// </summary>
    private void CopyImportedRouteData(IRtzRoute sourceRoute, IRtzRoute targetRoute)
    {
        CopyRouteInfo(sourceRoute, targetRoute);
        CopyExtensions(sourceRoute, targetRoute);
        CopyWaypoints(sourceRoute, targetRoute);
    }

    private void CopyRouteInfo(IRtzRoute sourceRoute, IRtzRoute targetRoute)
    {
        if (sourceRoute.RouteInfo is not null)
        {
            // A fresh RouteInfo from the subclass receives each field; ConvertToRtzRoute
            // overwrites RouteName afterwards.
            targetRoute.RouteInfo = CreateRouteInfo();
            targetRoute.RouteInfo.RouteName = sourceRoute.RouteInfo.RouteName;
            targetRoute.RouteInfo.RouteAuthor = sourceRoute.RouteInfo.RouteAuthor;
            targetRoute.RouteInfo.RouteStatus = sourceRoute.RouteInfo.RouteStatus;
            targetRoute.RouteInfo.ValidityPeriodStart = sourceRoute.RouteInfo.ValidityPeriodStart;
            targetRoute.RouteInfo.ValidityPeriodStop = sourceRoute.RouteInfo.ValidityPeriodStop;
            targetRoute.RouteInfo.VesselName = sourceRoute.RouteInfo.VesselName;
            targetRoute.RouteInfo.VesselMMSI = sourceRoute.RouteInfo.VesselMMSI;
            targetRoute.RouteInfo.VesselIMO = sourceRoute.RouteInfo.VesselIMO;
            targetRoute.RouteInfo.VesselVoyage = sourceRoute.RouteInfo.VesselVoyage;
            targetRoute.RouteInfo.VesselDisplacement = sourceRoute.RouteInfo.VesselDisplacement;
            targetRoute.RouteInfo.VesselCargo = sourceRoute.RouteInfo.VesselCargo;
            targetRoute.RouteInfo.VesselGM = sourceRoute.RouteInfo.VesselGM;
            targetRoute.RouteInfo.OptimisationMethod = sourceRoute.RouteInfo.OptimisationMethod;
            targetRoute.RouteInfo.VesselMaxRoll = sourceRoute.RouteInfo.VesselMaxRoll;
            targetRoute.RouteInfo.VesselMaxWave = sourceRoute.RouteInfo.VesselMaxWave;
            targetRoute.RouteInfo.VesselMaxWind = sourceRoute.RouteInfo.VesselMaxWind;
            targetRoute.RouteInfo.VesselSpeedMax = sourceRoute.RouteInfo.VesselSpeedMax;
            targetRoute.RouteInfo.VesselServiceMin = sourceRoute.RouteInfo.VesselServiceMin;
            targetRoute.RouteInfo.VesselServiceMax = sourceRoute.RouteInfo.VesselServiceMax;
            targetRoute.RouteInfo.RouteChangesHistory = sourceRoute.RouteInfo.RouteChangesHistory;
            
            if (sourceRoute.RouteInfo.Extensions is not null)
            {
                targetRoute.RouteInfo.Extensions = CopyExtensions(sourceRoute.RouteInfo.Extensions);
            }
        }
    }
    
    private void CopyExtensions(IRtzRoute sourceRoute, IRtzRoute targetRoute)
    {
        if (sourceRoute.Extensions is not null)
        {
            targetRoute.Extensions = CopyExtensions(sourceRoute.Extensions);
        }
    }
    
    /// <summary>
    /// Writes into the Waypoints container of the target as CreateRoute built it; the waypoint list
    /// itself is set by ConvertWaypoints.
    /// </summary>
    private void CopyWaypoints(IRtzRoute sourceRoute, IRtzRoute targetRoute)
    {
        if (sourceRoute.Waypoints?.DefaultWaypoint is not null)
        {
            targetRoute.Waypoints.DefaultWaypoint = CreateDefaultWaypoint();
            targetRoute.Waypoints.DefaultWaypoint.Radius = sourceRoute.Waypoints.DefaultWaypoint.Radius;
            
            if (sourceRoute.Waypoints.DefaultWaypoint.Leg is not null)
            {                                    
                // A missing source geometry type stands in only during construction as the enum
                // default; CopyLegData then copies the source GeometryType, null included.
                targetRoute.Waypoints.DefaultWaypoint.Leg = 
                    CreateLeg((sourceRoute.Waypoints.DefaultWaypoint.Leg.GeometryType ?? default));                     
                CopyLegData(sourceRoute.Waypoints.DefaultWaypoint.Leg, targetRoute.Waypoints.DefaultWaypoint.Leg);
            }
            
            if (sourceRoute.Waypoints.DefaultWaypoint.Extensions is not null)
            {
                targetRoute.Waypoints.DefaultWaypoint.Extensions = CopyExtensions(sourceRoute.Waypoints.DefaultWaypoint.Extensions);
            }
        }
        
        if (sourceRoute.Waypoints?.Extensions is not null)
        {
            targetRoute.Waypoints.Extensions = CopyExtensions(sourceRoute.Waypoints.Extensions);
        }
    }
    
    /// <summary>
    /// Field-for-field leg copy, GeometryType included, so a caller wanting another geometry must
    /// set it again afterwards, as SetWaypointProperties does; either argument null makes it a
    /// no-op.
    /// </summary>
    private void CopyLegData(ILeg sourceLeg, ILeg targetLeg)
    {
        if (sourceLeg == null || targetLeg == null)
            return;

        targetLeg.StarboardXTD = sourceLeg.StarboardXTD;
        targetLeg.PortsideXTD = sourceLeg.PortsideXTD;
        targetLeg.SafetyContour = sourceLeg.SafetyContour;
        targetLeg.SafetyDepth = sourceLeg.SafetyDepth;
        targetLeg.GeometryType = sourceLeg.GeometryType;
        targetLeg.SpeedMin = sourceLeg.SpeedMin;
        targetLeg.SpeedMax = sourceLeg.SpeedMax;
        targetLeg.DraughtForward = sourceLeg.DraughtForward;
        targetLeg.DraughtAft = sourceLeg.DraughtAft;
        targetLeg.StaticUKC = sourceLeg.StaticUKC;
        targetLeg.DynamicUKC = sourceLeg.DynamicUKC;
        targetLeg.Masthead = sourceLeg.Masthead;
        targetLeg.LegReport = sourceLeg.LegReport;
        targetLeg.LegInfo = sourceLeg.LegInfo;
        targetLeg.LegNote1 = sourceLeg.LegNote1;
        targetLeg.LegNote2 = sourceLeg.LegNote2;

        if (sourceLeg.Extensions is not null)
        {
            targetLeg.Extensions = CopyExtensions(sourceLeg.Extensions);
        }
    }
    
    /// <summary>
    /// Same field-for-field pattern as CopyLegData, for schedule elements, returning without change
    /// when either side is null.
    /// </summary>
    private void CopyScheduleElementData(IScheduleElement? sourceElement, IScheduleElement? targetElement)
    {
        if (sourceElement == null || targetElement == null)
            return;

        targetElement.WaypointId = sourceElement.WaypointId;
        targetElement.ETD = sourceElement.ETD;
        targetElement.ETDWindowBefore = sourceElement.ETDWindowBefore;
        targetElement.ETDWindowAfter = sourceElement.ETDWindowAfter;
        targetElement.ETA = sourceElement.ETA;
        targetElement.ETAWindowBefore = sourceElement.ETAWindowBefore;
        targetElement.ETAWindowAfter = sourceElement.ETAWindowAfter;
        targetElement.Stay = sourceElement.Stay;
        targetElement.Speed = sourceElement.Speed;
        targetElement.SpeedWindow = sourceElement.SpeedWindow;
        targetElement.WindSpeed = sourceElement.WindSpeed;
        targetElement.WindDirection = sourceElement.WindDirection;
        targetElement.CurrentSpeed = sourceElement.CurrentSpeed;
        targetElement.CurrentDirection = sourceElement.CurrentDirection;
        targetElement.WindLoss = sourceElement.WindLoss;
        targetElement.WaveLoss = sourceElement.WaveLoss;
        targetElement.TotalLoss = sourceElement.TotalLoss;
        targetElement.RPM = sourceElement.RPM;
        targetElement.Pitch = sourceElement.Pitch;
        targetElement.Fuel = sourceElement.Fuel;
        targetElement.RelativeFuelSave = sourceElement.RelativeFuelSave;
        targetElement.AbsoluteFuelSave = sourceElement.AbsoluteFuelSave;
        targetElement.Note = sourceElement.Note;

        if (sourceElement.Extensions is not null)
        {
            targetElement.Extensions = CopyExtensions(sourceElement.Extensions);
        }
    }

    /// <summary>
    /// An empty or null model waypoint list leaves the target waypoint list as CreateRoute made it;
    /// otherwise the list is replaced by one RTZ waypoint per model waypoint, in order.
    /// </summary>
    private void ConvertWaypoints(IRoute route, IRtzRoute rtzRoute)
    {
        if (route.Waypoints == null || route.Waypoints.Count == 0)
            return;

        List<IWaypoint> rtzWaypoints = new List<IWaypoint>();
        foreach (var (waypoint, index) in route.Waypoints
                     .Select((w, index) => (Waypoint: w, Index: index)))
        {
            IWaypoint rtzWaypoint = ConvertSingleWaypoint(waypoint, index, route);
            rtzWaypoints.Add(rtzWaypoint);
        }

        rtzRoute.Waypoints.WaypointList = rtzWaypoints;
    }

    private IWaypoint ConvertSingleWaypoint(Chartplanner.Model.IWaypoint sourceWaypoint, int index, IRoute route)
    {
        // Only the concrete model Waypoint carries Name, Id, TurnRadius, Revision and the imported
        // RTZ waypoint, so any other implementation is rejected.
        if (sourceWaypoint is not Chartplanner.Model.Waypoint waypointConcrete)
            throw new InvalidOperationException(
                $"Expected Waypoint type, got {sourceWaypoint?.GetType().Name}");

        string? waypointName = waypointConcrete.Name;
        // Ids of zero or less fall back to the one-based position, e.g. Id 0 at index 2 becomes 3;
        // GenerateSchedulesFromCalculatedEtas applies the same rule so schedule elements match.
        int waypointId = waypointConcrete.Id > 0 ? waypointConcrete.Id : index + 1;

        // Latitude comes from Position.Y and longitude from Position.X, the inverse of the Point
        // built on import.
        IWaypoint rtzWaypoint = CreateWaypoint(
            waypointId,
            (decimal) sourceWaypoint.Position.Y,
            (decimal) sourceWaypoint.Position.X);

        SetWaypointProperties(rtzWaypoint, waypointName, waypointConcrete, index, route);

        return rtzWaypoint;
    }

    private void GenerateSchedulesFromCalculatedEtas(IRoute route, IRtzRoute rtzRoute)
    {
        if (route?.Waypoints == null || route.Waypoints.Count == 0)
            return;

        List<IScheduleElement> scheduleElements = new List<IScheduleElement>();
        // One schedule with id 1 holding only a calculated part; its element list is attached
        // after the loop.
        ISchedule calculatedSchedule = CreateSchedule(1, "Calculated");
        rtzRoute.Schedules = CreateSchedules();
        calculatedSchedule.Calculated = CreateCalculated();

        for (int i = 0; i < route.Waypoints.Count; i++)
        {
            Chartplanner.Model.IWaypoint routeWaypoint = route.Waypoints[i];
            IScheduleElement element = CreateScheduleElement();

            // Same id fallback as ConvertSingleWaypoint, so each element points at an exported
            // waypoint id.
            element.WaypointId = (uint) (routeWaypoint.Id > 0 ? routeWaypoint.Id : i + 1);

            // The first waypoint gets the route ETD as both ETD and ETA; later ones get the
            // waypoint's ETA and no ETD.
            if (i == 0)
            {
                element.ETD = route.ETD;
                element.ETA = route.ETD;
            }
            else
            {
                element.ETA = routeWaypoint.ETA;
            }

            scheduleElements.Add(element);
        }

        calculatedSchedule.Calculated.ScheduleElements = scheduleElements;
        rtzRoute.Schedules.ScheduleList = new List<ISchedule> {calculatedSchedule};
    }

    /// <summary>
    /// Order matters: imported name, radius and extensions are written first, then current model
    /// values replace them, so edits made after import win.
    /// </summary>
    private void SetWaypointProperties(IWaypoint rtzWaypoint, string waypointName, Chartplanner.Model.Waypoint waypointConcrete, int index, IRoute route)
    {
        CopyImportedWaypointData(waypointConcrete, rtzWaypoint);
        
        if (!string.IsNullOrWhiteSpace(waypointName))
        {
            rtzWaypoint.Name = waypointName;
        }
        
        // A turn radius of exactly 1.4 is not written, so an imported radius, if any, stays; e.g.
        // imported 2.0 with model 1.4 exports 2.0.
        if (waypointConcrete != null && waypointConcrete.TurnRadius != 1.4m)
        {
            rtzWaypoint.Radius = waypointConcrete.TurnRadius;
        }

        // The first waypoint never gets a leg, since an RTZ leg is stored on the waypoint where it
        // ends.
        if (index > 0)
        {
            int previousWaypointIndex = index - 1;
            LegType legType = LegType.RhumbLine;
            if (route.Waypoints != null && previousWaypointIndex >= 0 && previousWaypointIndex < route.Waypoints.Count)
            {
                // Leg type lives on the waypoint where the leg starts, which is the previous one.
                legType = (route.Waypoints[previousWaypointIndex] as Chartplanner.Model.Waypoint)?.LegType ?? LegType.RhumbLine;
            }


            var geometryType = ConvertLegType(legType);
            ILeg newRtzLeg = CreateLeg(geometryType);
            
            if (waypointConcrete?.ImportedRtzWaypoint?.Leg is not null)
            {
                // CopyLegData overwrites GeometryType with the imported value, so the model's leg
                // type is written back right after.
                CopyLegData(waypointConcrete.ImportedRtzWaypoint.Leg, newRtzLeg);
                newRtzLeg.GeometryType = geometryType;
            }

            // Model leg index - 1 runs from the previous waypoint to this one; its values and the
            // previous waypoint's speed go over the imported ones.
            int legIndex = index - 1;
            if (route.Legs != null && legIndex >= 0 && legIndex < route.Legs.Count)
            {
                Chartplanner.Model.ILeg? sourceLeg = route.Legs[legIndex];
                double waypointSpeed = route.Waypoints[previousWaypointIndex].Speed;
                CopyFromCpModelLeg(sourceLeg, newRtzLeg, waypointSpeed);
            }

            // A leg holding nothing beyond the plain values is left out of the export entirely.
            if (ShouldExportLegElement(newRtzLeg))
            {
                rtzWaypoint.Leg = newRtzLeg;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any field differs from a plain leg: loxodrome, both XTDs 0.3 or
    /// absent, safety contour 15 or absent, every other field empty. Import fills missing XTDs and
    /// contour with these same values, so a leg that arrived without them goes out without them;
    /// e.g. a loxodrome with XTDs 0.3, contour 15 and no speed returns false.
    /// </summary>
    private bool ShouldExportLegElement(ILeg leg)
    {
        if (leg == null)
            return false;

        if (leg.GeometryType != GeometryType.Loxodrome)
        {
            return true;
        }

        if (leg.StarboardXTD.HasValue && leg.StarboardXTD.Value != 0.3m)
        {
            return true;
        }

        if (leg.PortsideXTD.HasValue && leg.PortsideXTD.Value != 0.3m)
        {
            return true;
        }

        if (leg.SafetyContour.HasValue && leg.SafetyContour.Value != 15m)
        {
            return true;
        }

        // Unlike the three fields above, these have no plain value: being set at all is enough.
        if (leg.SafetyDepth.HasValue)
        {
            return true;
        }

        if (leg.SpeedMin.HasValue)
        {
            return true;
        }
        
        if (leg.SpeedMax.HasValue)
        {
            return true;
        }

        if (leg.DraughtForward.HasValue)
        {
            return true;
        }
        
        if (leg.DraughtAft.HasValue)
        {
            return true;
        }

        if (leg.StaticUKC.HasValue)
        {
            return true;
        }
        
        if (leg.DynamicUKC.HasValue)
        {
            return true;
        }

        if (leg.Masthead.HasValue)
        {
            return true;
        }
        
        if (!string.IsNullOrWhiteSpace(leg.LegReport))
        {
            return true;
        }
        
        if (!string.IsNullOrWhiteSpace(leg.LegInfo))
        {
            return true;
        }
        
        if (!string.IsNullOrWhiteSpace(leg.LegNote1))
        {
            return true;
        }
        
        if (!string.IsNullOrWhiteSpace(leg.LegNote2))
        {
            return true;
        }
        
        // Any non-null extensions object counts.
        if (leg.Extensions != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes model leg values over any copied from the imported leg; SpeedMin and SpeedMax change
    /// only through the speed rule below.
    /// </summary>
    private void CopyFromCpModelLeg(Chartplanner.Model.ILeg? cpModelLeg, ILeg rtzLeg, double? waypointSpeed = null)
    {
        if (cpModelLeg == null || rtzLeg == null)
            return;

        rtzLeg.StarboardXTD = cpModelLeg.StarboardXtd;
        rtzLeg.PortsideXTD = cpModelLeg.PortsideXtd;
        rtzLeg.SafetyContour = cpModelLeg.SafetyContour;
        rtzLeg.DraughtForward = cpModelLeg.DraughtForward;
        rtzLeg.DraughtAft = cpModelLeg.DraughtAft;
        rtzLeg.StaticUKC = cpModelLeg.StaticUKC;
        rtzLeg.DynamicUKC = cpModelLeg.DynamicUKC;
        rtzLeg.Masthead = cpModelLeg.Masthead;
        rtzLeg.LegReport = cpModelLeg.LegReport;
        rtzLeg.LegInfo = cpModelLeg.LegInfo;
        rtzLeg.LegNote1 = cpModelLeg.LegNote1;
        rtzLeg.LegNote2 = cpModelLeg.LegNote2;
        
        // A speed equal to the vessel default is left out (an imported speed it replaces is
        // cleared), and a set speed is written as both minimum and maximum, e.g. 12.5 gives
        // SpeedMin = SpeedMax = 12.5.
        if (waypointSpeed.HasValue)
        {
            double waypointSpeedValue = waypointSpeed.Value;
            int defaultSpeed = VesselSettingsManager.GetSetting(v => v.DefaultSpeed);
            if (waypointSpeedValue != defaultSpeed)
            {
                decimal speedKnots = (decimal) waypointSpeedValue;
                rtzLeg.SpeedMin = speedKnots;
                rtzLeg.SpeedMax = speedKnots;
            }
            else if ((rtzLeg.SpeedMax ?? rtzLeg.SpeedMin) is decimal importedSpeed && importedSpeed != (decimal) waypointSpeedValue)
            {
                rtzLeg.SpeedMin = null;
                rtzLeg.SpeedMax = null;
            }
        }
    }

    /// <summary>
    /// Revision is always written from the model; name, radius and extensions come only from an
    /// imported waypoint, and SetWaypointProperties may then overwrite name and radius.
    /// </summary>
    private void CopyImportedWaypointData(Chartplanner.Model.Waypoint? waypointConcrete, IWaypoint? rtzWaypoint)
    {
        rtzWaypoint.Revision = (uint) waypointConcrete!.Revision;
        if (waypointConcrete?.ImportedRtzWaypoint == null)
            return;

        var originalRtz = waypointConcrete.ImportedRtzWaypoint;

        if (!string.IsNullOrWhiteSpace(originalRtz.Name))
        {
            rtzWaypoint.Name = originalRtz.Name;
        }

        if (originalRtz.Radius.HasValue)
        {
            rtzWaypoint.Radius = originalRtz.Radius.Value;
        }

        if (originalRtz.Extensions != null)
        {
            rtzWaypoint.Extensions = CopyExtensions(originalRtz.Extensions);
        }
    }

    /// <summary>
    /// Model leg i runs from waypoint i to i + 1, so it takes the RTZ leg stored on waypoint i + 1;
    /// waypoints without a leg leave their model leg unchanged.
    /// </summary>
    private void CopyRtzLegPropertiesToCpModelLegs(
        List<IWaypoint> rtzWaypoints, IRoute cpRoute)
    {
        for (int i = 0; i < rtzWaypoints.Count - 1; i++)
        {
            var rtzToWaypoint = rtzWaypoints[i + 1];

            if (rtzToWaypoint?.Leg != null && cpRoute.Legs != null && i < cpRoute.Legs.Count)
            {
                var cpModelLeg = cpRoute.Legs[i];
                var rtzLeg = rtzToWaypoint.Leg;

                // Missing XTDs fall back to 0.3 and a missing safety contour to 15, the values
                // ShouldExportLegElement treats as plain; the remaining fields overwrite only when
                // the RTZ leg sets them.
                cpModelLeg.StarboardXtd = rtzLeg.StarboardXTD ?? 0.3m;
                cpModelLeg.PortsideXtd = rtzLeg.PortsideXTD ?? 0.3m;
                cpModelLeg.SafetyContour = rtzLeg.SafetyContour ?? 15m;

                if (rtzLeg.DraughtForward.HasValue)
                    cpModelLeg.DraughtForward = rtzLeg.DraughtForward.Value;

                if (rtzLeg.DraughtAft.HasValue)
                    cpModelLeg.DraughtAft = rtzLeg.DraughtAft.Value;

                if (rtzLeg.StaticUKC.HasValue)
                    cpModelLeg.StaticUKC = rtzLeg.StaticUKC.Value;

                if (rtzLeg.DynamicUKC.HasValue)
                    cpModelLeg.DynamicUKC = rtzLeg.DynamicUKC.Value;

                if (rtzLeg.Masthead.HasValue)
                    cpModelLeg.Masthead = rtzLeg.Masthead.Value;

                if (!string.IsNullOrWhiteSpace(rtzLeg.LegReport))
                    cpModelLeg.LegReport = rtzLeg.LegReport;

                if (!string.IsNullOrWhiteSpace(rtzLeg.LegInfo))
                    cpModelLeg.LegInfo = rtzLeg.LegInfo;

                if (!string.IsNullOrWhiteSpace(rtzLeg.LegNote1))
                    cpModelLeg.LegNote1 = rtzLeg.LegNote1;

                if (!string.IsNullOrWhiteSpace(rtzLeg.LegNote2))
                    cpModelLeg.LegNote2 = rtzLeg.LegNote2;
            }
        }
    }

    /// <summary>
    /// SpeedMax wins over SpeedMin, matching export, which writes one speed into both; with
    /// neither, the vessel default is used. The waypoint is dereferenced, so it must not be null.
    /// </summary>
    private double ExtractSpeedFromRtzLeg(IWaypoint? rtzWaypoint)
    {
        return (double) (rtzWaypoint.Leg?.SpeedMax ?? rtzWaypoint.Leg?.SpeedMin ??
                         VesselSettingsManager.GetSetting(v => v.DefaultSpeed));
    }

    /// <summary>
    /// Collects every ETD from the manual and calculated parts of all schedules and returns the
    /// earliest, e.g. two ETDs an hour apart give the earlier; null when there is no schedule list
    /// or no ETD.
    /// </summary>
    private DateTime? ExtractEtdFromSchedules(IRtzRoute rtzRoute)
    {
        if (rtzRoute?.Schedules?.ScheduleList == null)
            return null;

        List<DateTime> etdTimes = new List<DateTime>();
        foreach (var schedule in rtzRoute.Schedules.ScheduleList)
        {
            if (schedule.Manual?.ScheduleElements != null)
            {
                var etds = schedule.Manual.ScheduleElements
                    .Where(element => element.ETD.HasValue)
                    .Select(element => element.ETD!.Value);
                etdTimes.AddRange(etds);
            }

            if (schedule.Calculated?.ScheduleElements != null)
            {
                var etds = schedule.Calculated.ScheduleElements
                    .Where(element => element.ETD.HasValue)
                    .Select(element => element.ETD!.Value);
                etdTimes.AddRange(etds);
            }
        }

        if (!etdTimes.Any())
            return null;

        return etdTimes.Min();
    }

    /// <summary>
    /// Only Orthodrome maps to GreatCircle; null and every other geometry type become RhumbLine.
    /// </summary>
    private static Model.LegType ConvertGeometryType(GeometryType? geometryType)
    {
        if (geometryType == GeometryType.Orthodrome)
            return Model.LegType.GreatCircle;

        return Model.LegType.RhumbLine;
    }
    
    /// <summary>
    /// Only GreatCircle maps to Orthodrome; every other leg type exports as Loxodrome, so
    /// GreatCircle and RhumbLine survive a round trip through both conversions.
    /// </summary>
    private static GeometryType ConvertLegType(Model.LegType legType)
    {
        if (legType == Model.LegType.GreatCircle)
            return GeometryType.Orthodrome;
    
        return GeometryType.Loxodrome;
    }
}
