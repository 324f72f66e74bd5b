using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Chartplanner.Model
{
    /// <summary>
    /// The Waypoint interface.
    /// </summary>
    public interface IWaypoint : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the revision.
        /// </summary>
        /// <value>
        /// The revision.
        /// </value>
        int Revision { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the turn radius.
        /// </summary>
        /// <value>
        /// The turn radius.
        /// </value>
        decimal TurnRadius { get; set; }

        /// <summary>
        /// Gets or sets the eta.
        /// </summary>
        /// <value>
        /// The eta.
        /// </value>
        DateTime ETA { get; set; }

        /// <summary>
        /// Gets or sets the leg type.
        /// </summary>
        /// <value>
        /// The leg type.
        /// </value>
        LegType LegType { get; set; }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        double Speed { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        Point Position { get; set; }

        /// <summary>
        /// Gets the decimal position string.
        /// </summary>
        /// <value>
        /// The decimal position string.
        /// </value>
        string DecimalPositionString { get; }

        /// <summary>
        /// Gets the leg type string.
        /// </summary>
        /// <value>
        /// The leg type string.
        /// </value>
        string LegTypeString { get; }

        /// <summary>
        /// Gets the position lat string.
        /// </summary>
        /// <value>
        /// The position lat string.
        /// </value>
        string PositionLatString { get; }

        /// <summary>
        /// Gets the position lon string.
        /// </summary>
        /// <value>
        /// The position lon string.
        /// </value>
        string PositionLonString { get; }

        /// <summary>
        /// Gets the position string.
        /// </summary>
        /// <value>
        /// The position string.
        /// </value>
        string PositionString { get; }

        /// <summary>
        /// The on position changed.
        /// </summary>
        event EventHandler OnPositionChanged;

        /// <summary>
        /// The on leg type changed.
        /// </summary>
        event EventHandler OnLegTypeChanged;

        /// <summary>
        /// The on speed changed.
        /// </summary>
        event EventHandler OnSpeedChanged;
    }
}
