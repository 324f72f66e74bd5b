/*
 * Formats a point as degrees and decimal minutes for display, treating Y as latitude and X as
 * longitude. Negative values take the S or W suffix; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Chartplanner.WpfConverters
{
    public class PointToPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo info)
        {
            if (value is Point)
            {
                Point p = (Point)value;

                value = Convert(p.Y, "00", 'S', 'N', info) + "   " + Convert(p.X, "000", 'W', 'E', info);
            }
            return value;
        }

        /// <summary>
        /// ConvertLon and ConvertLat are not part of IValueConverter, so they run only when called
        /// directly.
        /// </summary>
        public object ConvertLon(object value, Type targetType, object parameter, CultureInfo info)
        {
            if (value is Point)
            {
                Point p = (Point)value;
                value = Convert(p.X, "000", 'W', 'E', info);
            }
            return value;
        }

        public object ConvertLat(object value, Type targetType, object parameter, CultureInfo info)
        {
            if (value is Point)
            {
                Point p = (Point)value;
                value = Convert(p.Y, "00", 'S', 'N', info);
            }
            return value;
        }

        private string Convert(double value, string degreesFormat, char neg, char pos, CultureInfo info)
        {
            char suffix = pos;
            if (value < 0)
            {
                value = -value;
                suffix = neg;
            }
            // Rounds to thousandths of a minute before splitting, so carries roll up: 12.5 gives
            // 750000, then 750 minutes and 0 thousandths, then 12 degrees and 30 minutes, printed
            // as 12° 30.000' with the culture's decimal separator; 0.9999999999 rounds to 60000
            // and prints as 01° 00.000' rather than 00° 60.000'.
            int min = (int)Math.Round((value * 60.0 * 1000.0), MidpointRounding.AwayFromZero);
            int degMin = Math.DivRem(min, 1000, out min);
            int deg = Math.DivRem(degMin, 60, out degMin);
            return deg.ToString(degreesFormat) + "° " + degMin.ToString("00") + info.NumberFormat.NumberDecimalSeparator +
                    min.ToString("000") + "' " + suffix;
        }

        public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
