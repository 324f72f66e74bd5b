using System.Windows;
using Chartplanner.WpfUtils;

namespace Chartplanner.Model
{
    /// <summary>
    /// Represents the boat that is displayed in the map window.
    /// </summary>
    public class RoutePoint : ObservableBase
    {
        public bool IsVisible { get; set; }

        private Point _position;

        /// <summary>
        /// Gets/sets the current position.
        /// </summary>
        public Point Position
        {
            get { return _position; }
            // Raises a change notice on every assignment, even when the value is unchanged.
            set
            {
                _position = value;
                RaisePropertyChanged("Position");
            }
        }

        private double _course;

        /// <summary>
        /// Gets/sets the current course.
        /// </summary>
        public double Course
        {
            get { return _course; }
            // No range check or normalisation is applied to the course.
            set
            {
                _course = value;
                RaisePropertyChanged("Course");
            }
        }
    }
}
