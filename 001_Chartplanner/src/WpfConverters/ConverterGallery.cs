/*
 * Turns view-model values (booleans, enum statuses, numbers, strings, dates and HTML) into what
 * WPF bindings can show: icons, visibility, brushes, strike-through decorations, formatted text, a
 * flow document and a visual-brush mask. Each converter stands alone and keeps no state, so one
 * instance can serve any number of bindings. Several of them fetch brushes or images from
 * App.Current.Resources by key, so those keys must exist in the application resources when the
 * binding is evaluated. Conversion only runs one way: every ConvertBack either throws or returns a
 * no-op value such as UnsetValue or Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Chartplanner.BackgroundTasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Helper.Utils.HTML2XAML;
using Chartplanner.NTM;
using Chartplanner.Wizards.InstallationWizard;


namespace Chartplanner.WpfConverters
{
   /// <summary>
   /// Converter of 1 or 2 values separated by |. Resulting value is the bound value * first value.
   /// If a 2nd value is specified, minimum of the resulting value and 2nd value is taken.
   /// Example: 0.5|50 divides value by 2, limiting the result to at most 50.
   /// </summary>
   internal class RatioConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // The ConverterParameter string is required. Parts after the second are ignored, and both
         // parts are parsed with the invariant culture, so the decimal point must be a dot
         // whatever the UI culture is.
         var values = (parameter as string).Split('|');
         double coefficient = System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
         double originalValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
         // Worked example: with parameter "2|100", a bound 30 gives 60 and a bound 70 gives 140,
         // which is then capped to 100.
         var resultValue = coefficient * originalValue;

         // With one part only, no upper bound applies and the product is returned as it is.
         if (values.Length > 1)
         {
            var maxValue = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
            return Math.Min(resultValue, maxValue);
         }

         return resultValue;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class TaskStatusToRotationConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // A value that is neither null nor a BackgroundTaskStatus throws on this cast. True means
         // the spinner rotates, and only Running produces true.
         BackgroundTaskStatus? taskStatus = (BackgroundTaskStatus?)value;

         if (taskStatus.HasValue  && taskStatus == BackgroundTaskStatus.Running)
         {
            return true;
         }
         else
         {
            return false;
         }
      }  

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class HealthStatusToIconConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {

         // Unboxing a null or a non-HealthStatus value throws here.
         switch ((HealthStatus)value)
         {
            case HealthStatus.Bad: return App.Current.Resources["WarningIcon"];
            case HealthStatus.Moderate: return App.Current.Resources["AlarmIcon"];
            case HealthStatus.Healthy: return App.Current.Resources["RunningIcon"];
            // None clears the icon rather than showing a placeholder.
            case HealthStatus.None: return null;
            // Any enum value not listed above fails loudly, so a new HealthStatus member needs its
            // own case here.
            default: throw new Exception("Health Status not managed by HealthStatusToIconConverter");
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }

   public class BoolToHasBorderConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // Non-boolean values, including null, pass through unchanged.
         if (!(value is bool b))
         {
            return value;
         }

         if (!b)
         {
            // A false value gives a transparent brush rather than no border, so the border keeps
            // its thickness and the layout does not shift when the flag changes.
            return Brushes.Transparent;
         }

         return App.Current.Resources["Global.Border.Brush"];
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class InverseBoolToStrikeoutConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // Only a boxed true strikes the text through; false, null and non-boolean values all give
         // no decoration.
         if (value is bool && (bool)value == true)
         {
            return new TextDecorationCollection { new TextDecoration { Location = TextDecorationLocation.Strikethrough } };
         }
         else
         {
            return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class UtcToLocalDateTimeConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value != null)
         {
            // A boxed DateTime is converted directly. Anything else is parsed from its string form
            // with the current culture, and an unparsable string throws. ToLocalTime treats a
            // value of Unspecified kind as UTC, and it leaves a value of Local kind unchanged.
            return (value as DateTime?)?.ToLocalTime() ?? DateTime.Parse(value?.ToString()).ToLocalTime();
         }
         else
         {
            return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }

   public class WizardStepStatusToIconConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Unboxing null throws here. Statuses are grouped: Error and Cancelled share the warning
         // icon, and Completed and Skipped share the check mark. Values not listed here give no
         // icon.
         switch ((WizardStepStatus)value)
         {
            case WizardStepStatus.InProgress: return App.Current.Resources["SettingsIcon"];
            case WizardStepStatus.Error:
            case WizardStepStatus.Cancelled: return App.Current.Resources["WarningIcon"];
            case WizardStepStatus.Completed:
            case WizardStepStatus.Skipped: return App.Current.Resources["CheckMarkIcon"];
            case WizardStepStatus.Pending: return App.Current.Resources["ArrowForwardIcon"];
            default: return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }

   internal class WizardStepStatusToRotationConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // Null casts to an empty nullable and yields false, so only InProgress makes the icon
         // rotate.
         WizardStepStatus? status = (WizardStepStatus?)value;

         if (status != null && status == WizardStepStatus.InProgress)
         {
            return true;
         }
         else
         {
            return false;
         }
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class BoolToVisibilityConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         if (!(value is bool b))
         {
            // Null and non-boolean values collapse the element, which removes it from layout
            // instead of just hiding it.
            return Visibility.Collapsed;
         }

         return b ? Visibility.Visible : Visibility.Collapsed;
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   /// <summary>
   /// Builds a black-and-transparent mask sized to an element. The three doubles are the gap
   /// offset, the width and the height, in that order. The parameter gives the gap width, either as
   /// a double or as an invariant-culture string.
   /// </summary>
   public class BorderGapMaskConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         var doubleType = typeof(Double);

         // Each value must be boxed as exactly double; an int or a null makes the converter return
         // UnsetValue, so the binding falls back to its default.
         if (parameter == null ||
             values == null ||
             values.Length != 3 ||
             values[0] == null ||
             values[1] == null ||
             values[2] == null ||
             !doubleType.IsAssignableFrom(values[0].GetType()) ||
             !doubleType.IsAssignableFrom(values[1].GetType()) ||
             !doubleType.IsAssignableFrom(values[2].GetType()))
            return DependencyProperty.UnsetValue;

         Type type = parameter.GetType();

         if (!doubleType.IsAssignableFrom(type) &&
             !typeof(String).IsAssignableFrom(type))
            return DependencyProperty.UnsetValue;

         double borderGapOffset = (double)values[0];
         double width = (double)values[1];
         double height = (double)values[2];

         // A zero-sized element gets no mask instead of a zero-sized grid.
         if (width == 0 || height == 0)
            return null;

         // A string parameter is parsed with invariant formatting, so XAML such as
         // ConverterParameter=4 behaves the same on every culture. A malformed string throws.
         double borderGap =
             (parameter is string) ?
             Double.Parse((string)parameter, NumberFormatInfo.InvariantInfo) :
             (double)parameter;

         Grid grid = new Grid { Width = width, Height = height };

         ColumnDefinition cd1 = new ColumnDefinition();
         ColumnDefinition cd2 = new ColumnDefinition();
         ColumnDefinition cd3 = new ColumnDefinition();

         // The columns are the gap, then the offset width, then all remaining width. For example,
         // width 200, height 40, gap 4 and offset 50 give columns of 4, 50 and 146 and rows of 20
         // and 20.
         cd1.Width = new GridLength(borderGap);
         cd2.Width = new GridLength(borderGapOffset);
         cd3.Width = new GridLength(1, GridUnitType.Star);

         grid.ColumnDefinitions.Add(cd1);
         grid.ColumnDefinitions.Add(cd2);
         grid.ColumnDefinitions.Add(cd3);

         RowDefinition rd1 = new RowDefinition();
         RowDefinition rd2 = new RowDefinition();

         // The top row covers the upper half of the height; the gap cut-out spans exactly this
         // half.
         rd1.Height = new GridLength(height / 2);
         rd2.Height = new GridLength(1, GridUnitType.Star);

         grid.RowDefinitions.Add(rd1);
         grid.RowDefinitions.Add(rd2);

         Rectangle leftRectangle = new Rectangle();
         Rectangle bottomRectangle = new Rectangle();
         Rectangle rightRectangle = new Rectangle();

         leftRectangle.Fill = Brushes.Black;
         bottomRectangle.Fill = Brushes.Black;
         rightRectangle.Fill = Brushes.Black;


         // The left and right rectangles fill both rows, but the middle column is filled only in
         // the bottom row. The top half of that column stays empty and therefore transparent in
         // the brush. In the example above that is the area from x 4 to 54 and y 0 to 20.
         Grid.SetRowSpan(leftRectangle, 2);
         Grid.SetRow(leftRectangle, 0);
         Grid.SetColumn(leftRectangle, 0);

         Grid.SetRow(bottomRectangle, 1);
         Grid.SetColumn(bottomRectangle, 1);

         Grid.SetRowSpan(rightRectangle, 2);
         Grid.SetRow(rightRectangle, 0);
         Grid.SetColumn(rightRectangle, 2);

         grid.Children.Add(leftRectangle);
         grid.Children.Add(bottomRectangle);
         grid.Children.Add(rightRectangle);

         // The grid is never added to a visual tree; the VisualBrush renders it only as brush
         // content.
         return new VisualBrush(grid);
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         // The array holds a single DoNothing, whatever number of target types the binding has.
         return new object[] { System.Windows.Data.Binding.DoNothing };
      }
   }

   public class BoolToStrikeoutConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // Only a boxed false strikes the text through; true, null and non-boolean values give no
         // decoration.
         if (value is bool && (bool)value == false)
         {
            return new TextDecorationCollection { new TextDecoration { Location = TextDecorationLocation.Strikethrough } };
         }
         else
         {
            return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class DescriptionWithoutLinefeedConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         if (!(value is string))
         {
            return value;
         }

         // Only CRLF pairs are removed, and nothing is put in their place, so "a\r\nb" becomes
         // "ab". A lone \n or \r is left in the string.
         return (value as string).Replace("\r\n", "");
      }   

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class IntToStringConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         if (!(value is int))
         {
            return value;
         }

         // Zero is shown as an empty string, so an unset count leaves the cell blank.
         if ((int)value == 0)
         {
            return "";
         }
         else
         {
            return ((int)value).ToString();
         }
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   public class NtmModeToVisibilityConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // The first value carries the mode name and the second names the panel being asked about.
         // A wrong count or an empty string gives false, a bool and not a Visibility.
         if (values.Count() != 2 || string.IsNullOrEmpty(values[0].ToString()) || string.IsNullOrEmpty(values[1].ToString()))
         {
            return false;
         }

         NtmMode ntmMode;
         // The mode name is parsed case-insensitively, and the return value is ignored. If parsing
         // fails, ntmMode keeps the enum's default value and the switch below proceeds with that.
         Enum.TryParse(values[0].ToString(), true, out ntmMode);

         // Each known panel is Visible only when its matching mode is active, and Collapsed
         // otherwise. For example, ("corrections", "NtmStackPanelCorrectionList") gives Visible,
         // while the same mode with "NtmStackPanelSearch" gives Collapsed.
         switch (values[1].ToString())
         {
            case "NtmGridCumulative":
               if (ntmMode == NtmMode.Cumulative)
               {
                  return Visibility.Visible;
               }
               else
               {
                  return Visibility.Collapsed;
               }

            case "NtmStackPanelCorrectionList":
               if (ntmMode == NtmMode.Corrections)
               {
                  return Visibility.Visible;
               }
               else
               {
                  return Visibility.Collapsed;
               }

            case "NtmStackPanelTandP":
               if (ntmMode == NtmMode.TandP)
               {
                  return Visibility.Visible;
               }
               else
               {
                  return Visibility.Collapsed;
               }

            case "NtmStackPanelSearch":
               if (ntmMode == NtmMode.Search)
               {
                  return Visibility.Visible;
               }
               else
               {
                  return Visibility.Collapsed;
               }

            // An unknown panel name returns false, in the same way as invalid input above.
            default:
               return false;
         }
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }

   public class StringToEditionConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         string editionDate;

         if ((editionDate = value as string) != null)
         {
            // Only strings of exactly eight characters are reformatted, split 4-2-2 with hyphens,
            // so "12345678" becomes "1234-56-78". Shorter or longer strings and non-string values
            // are returned unchanged.
            if (!string.IsNullOrEmpty(editionDate) && editionDate.Length == 8)
            {
               return string.Format("{0}-{1}-{2}", editionDate.Substring(0, 4), editionDate.Substring(4, 2), editionDate.Substring(6, 2));
            }
            else
            {
               return editionDate;
            }
         }
         else
         {
            return value;
         }
      }

      public object ConvertBack(object value, Type targetType, object paramete, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   internal class HtmlToFlowDocumentConverter : IValueConverter
   {
      private const string usedFont = "Arial";

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value != null)
         {
            // MaxPageWidth caps how wide the rendered document can grow inside its viewer.
            var flowDocument = new FlowDocument { MaxPageWidth = 200 };
            // The bound value's string form is taken as HTML and translated into XAML text, which
            // is then loaded into the document below.
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(value.ToString(), false);

            // The XAML text is encoded as UTF-8 bytes so that TextRange.Load can read it as a
            // stream in the Xaml data format.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(new System.Text.UTF8Encoding().GetBytes(xaml)))
            {
               // The range spans the whole empty document, so loading replaces its entire content
               // with the converted markup.
               TextRange range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
               range.Load(stream, DataFormats.Xaml);
            }

            // Font family and size are set on the document after loading. Loaded elements inherit
            // them unless the converted markup sets its own values.
            flowDocument.FontFamily = new FontFamily(usedFont);
            flowDocument.FontSize = 10;
            return flowDocument;
         }

         // Only null gets here, and it is passed through unchanged.
         return value;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }

   public class SelectedChartImageConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo info)
      {
         // Null and non-boolean values give no image. False shows the unchecked square and true
         // shows the check mark.
         if (!(value is bool b))
         {
            return null;
         }

         if (!b)
         {
            return App.Current.Resources["SquareOrderImage"];
         }
         else
         {
            return App.Current.Resources["CheckMarkOrderImage"];
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // UnsetValue tells the binding engine that no value is produced, so the source is left
         // unchanged.
         return DependencyProperty.UnsetValue;
      }
   }
}
