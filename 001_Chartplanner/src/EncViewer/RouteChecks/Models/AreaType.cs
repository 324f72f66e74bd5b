/*
 * Lists the kinds of area that a route check can report. Each member has a display name for the UI
 * and an XML name that XmlSerializer uses to read or write results. In every case the XML name
 * matches the member name, while some display names differ, such as OffshoreProductionArea shown
 * as Offshore Production.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Chartplanner.EncViewer.RouteChecks.Models
{
    /// <summary>
    /// Members have no explicit values, so they number from 0 in declaration order; inserting one
    /// shifts the integers of all later members, though the XML uses names.
    /// </summary>
    public enum AreaType
    {
        [Display(Name = "Inside Safety Contour"), XmlEnum("InsideSafetyContour")]
        InsideSafetyContour,

        [Display(Name = "No Data"), XmlEnum("NoData")]
        NoData,

        [Display(Name = "Navigational Hazard"), XmlEnum("NavigationalHazard")]
        NavigationalHazard,

        [Display(Name = "Traffic Separation Zone"), XmlEnum("TrafficSeparationZone")]
        TrafficSeparationZone,

        [Display(Name = "Inshore Traffic Zone"), XmlEnum("InshoreTrafficZone")]
        InshoreTrafficZone,

        [Display(Name = "Restricted Area"), XmlEnum("RestrictedArea")]
        RestrictedArea,

        [Display(Name = "Caution Area"), XmlEnum("CautionArea")]
        CautionArea,

        [Display(Name = "Offshore Production"), XmlEnum("OffshoreProductionArea")]
        OffshoreProductionArea,

        [Display(Name = "Areas To Be Avoided"), XmlEnum("AreasToBeAvoided")]
        AreasToBeAvoided,

        [Display(Name = "Military Practice Area"), XmlEnum("MilitaryPracticeArea")]
        MilitaryPracticeArea,

        [Display(Name = "Sea Plane Landing Area"), XmlEnum("SeaPlaneLandingArea")]
        SeaPlaneLandingArea,

        [Display(Name = "Submarine Transit Lane"), XmlEnum("SubmarineTransitLane")]
        SubmarineTransitLane,

        [Display(Name = "Anchorage Area"), XmlEnum("AnchorageArea")]
        AnchorageArea,

        [Display(Name = "Marine Farm"), XmlEnum("MarineFarm")]
        MarineFarm,

        [Display(Name = "PSSA"), XmlEnum("PSSA")]
        PSSA,
    }
}
