using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Chartplanner.Model
{
    /// <summary>
    /// The Leg interface.
    /// </summary>
    public interface ILeg : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets from.
        /// </summary>
        /// <value>
        /// The from.
        /// </value>
        IWaypoint From { get; set; }

        /// <summary>
        /// Gets or sets the to.
        /// </summary>
        /// <value>
        /// The to.
        /// </value>
        IWaypoint To { get; set; }

        /// <summary>
        /// Gets or sets the publications.
        /// </summary>
        /// <value>
        /// The publications.
        /// </value>
        List<Publication> Publications { get; set; }

        /// <summary>
        /// Gets the distance.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        double Distance { get; }

        /// <summary>
        /// Gets the distance string.
        /// </summary>
        /// <value>
        /// The distance string.
        /// </value>
        string DistanceString { get; }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        TimeSpan Duration { get; }

        /// <summary>
        /// Gets the duration string.
        /// </summary>
        /// <value>
        /// The duration string.
        /// </value>
        string DurationString { get; }

        /// <summary>
        /// Gets the final course.
        /// </summary>
        /// <value>
        /// The final course.
        /// </value>
        double FinalCourse { get; }

        /// <summary>
        /// Gets the final course string.
        /// </summary>
        /// <value>
        /// The final course string.
        /// </value>
        string FinalCourseString { get; }

        /// <summary>
        /// Gets the initial course.
        /// </summary>
        /// <value>
        /// The initial course.
        /// </value>
        double InitialCourse { get; }

        /// <summary>
        /// Gets the initial course string.
        /// </summary>
        /// <value>
        /// The initial course string.
        /// </value>
        string InitialCourseString { get; }

        /// <summary>
        /// Gets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        List<Point> Points { get; }

        /// <summary>
        /// Gets or sets the starboard xtd.
        /// </summary>
        /// <value>
        /// The starboard xtd.
        /// </value>
        decimal StarboardXtd { get; set; }

        /// <summary>
        /// Gets or sets the portside xtd.
        /// </summary>
        /// <value>
        /// The portside xtd.
        /// </value>
        decimal PortsideXtd { get; set; }

        /// <summary>
        /// Gets or sets the safety contour.
        /// </summary>
        /// <value>
        /// The safety contour.
        /// </value>
        decimal SafetyContour { get; set; }

        /// <summary>
        /// Gets or sets the draught forward.
        /// </summary>
        /// <value>
        /// The draught forward.
        /// </value>
        decimal? DraughtForward { get; set; }

        /// <summary>
        /// Gets or sets the draught aft.
        /// </summary>
        /// <value>
        /// The draught aft.
        /// </value>
        decimal? DraughtAft { get; set; }

        /// <summary>
        /// Gets or sets the static ukc.
        /// </summary>
        /// <value>
        /// The static ukc.
        /// </value>
        decimal? StaticUKC { get; set; }

        /// <summary>
        /// Gets or sets the dynamic ukc.
        /// </summary>
        /// <value>
        /// The dynamic ukc.
        /// </value>
        decimal? DynamicUKC { get; set; }

        /// <summary>
        /// Gets or sets the mast head.
        /// </summary>
        /// <value>
        /// The mastHead.
        /// </value>
        decimal? Masthead { get; set; }

        /// <summary>
        /// Gets or sets the leg report.
        /// </summary>
        /// <value>
        /// The leg report.
        /// </value>
        string LegReport { get; set; }

        /// <summary>
        /// Gets or sets the leg info.
        /// </summary>
        /// <value>
        /// The leg info.
        /// </value>
        string LegInfo { get; set; }

        /// <summary>
        /// Gets or sets the leg note 1.
        /// </summary>
        /// <value>
        /// The leg note 1.
        /// </value>
        string LegNote1 { get; set; }

        /// <summary>
        /// Gets or sets the leg note 2.
        /// </summary>
        /// <value>
        /// The leg note 2.
        /// </value>
        string LegNote2 { get; set; }
    }
}
