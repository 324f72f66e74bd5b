/*
 * Argument guard methods that throw ArgumentException, ArgumentNullException or
 * ArgumentOutOfRangeException when a value breaks a rule, and return quietly otherwise. Most are
 * single comparisons on numbers, dates, time spans, strings, Guids or collections, with
 * argumentName passed as the exception's parameter name. HasNullProperties walks an object graph
 * by reflection and fails on the first null reference member or, when asked, the first empty
 * string. It names that member by a dotted path such as order.Customer.Name. IsNotValidObject
 * passes the object to DataAnnotationsValidator and reports every collected error message in one
 * exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Chartplanner.Helper.Net
{
  public class Check
  {
    public class Argument
    {
      /// <summary>
      /// Public entry point: starts the recursive walk with an empty visited set, and string checks
      /// are on by default.
      /// </summary>
      public static void HasNullProperties(object argument, string argumentName, bool stringIsNotNullOrEmptyValidation = true)
      {
        HasNullProperties(argument, argumentName, stringIsNotNullOrEmptyValidation, new HashSet<object>());
      }

      /// <summary>
      /// Visits argument, then each public instance property and field that is not
      /// Nullable&lt;T&gt;, building the dotted name as it descends. Value-type members are not
      /// recursed into, so members inside a struct are not checked.
      /// </summary>
      private static void HasNullProperties(object argument, string argumentName, bool stringIsNotNullOrEmptyValidation, ISet<object> validatedObjects)
      {
       
        // The visited set stops reference cycles and skips objects already checked by another
        // path. It compares with Equals and GetHashCode, so two equal strings at different paths
        // are validated only once.
        if (validatedObjects.Contains(argument))
        {
          return;
        }

        validatedObjects.Add(argument);

        // Runs after the set insert, so a null member throws here with its dotted path as the
        // parameter name.
        IsNotNull(argument, argumentName);

        foreach (var propertyInfo in argument.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
          // Indexers are skipped because GetValue without index arguments cannot read them.
          if (!propertyInfo.IsNullableProperty() && propertyInfo.GetIndexParameters().Length == 0)
          {
            if (stringIsNotNullOrEmptyValidation && Type.GetTypeCode(propertyInfo.PropertyType) == TypeCode.String)
            {
              IsNotEmpty((string)propertyInfo.GetValue(argument), argumentName + "." + propertyInfo.Name);
            }

            // string counts as a class, so string members also recurse. That null-checks them even
            // when stringIsNotNullOrEmptyValidation is false, while the string's own Chars indexer
            // is skipped by the index test above.
            if (propertyInfo.PropertyType.IsClass)
            {
              HasNullProperties(propertyInfo.GetValue(argument), argumentName + "." + propertyInfo.Name, stringIsNotNullOrEmptyValidation, validatedObjects);
            }
          }
        }

        // Public fields follow the same rules; fields have no index parameters, so only the
        // Nullable<T> test applies.
        foreach (var memberInfo in argument.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
          if (!memberInfo.IsNullableField())
          {
            if (stringIsNotNullOrEmptyValidation && Type.GetTypeCode(memberInfo.FieldType) == TypeCode.String)
            {
              IsNotEmpty((string)memberInfo.GetValue(argument), argumentName + "." + memberInfo.Name);
            }

            if (memberInfo.FieldType.IsClass)
            {
              HasNullProperties(memberInfo.GetValue(argument), argumentName + "." + memberInfo.Name, stringIsNotNullOrEmptyValidation, validatedObjects);
            }
          }
        }
      }

      public static void IsNotValidObject(object argument, string argumentName)
      {
        var validationResults = new List<ValidationResult>();

        // The validation context argument is null; on failure each error message goes on its own
        // line after the heading.
        var result = new DataAnnotationsValidator().TryValidateObjectRecursive(argument, validationResults, null);
        if (!result)
        {
          throw new ArgumentException("One or more validation exceptions occured"+Environment.NewLine+string.Join(Environment.NewLine, validationResults.Select(p=>p.ErrorMessage)), argumentName);
        }
      }

      public static void IsNotEmpty(Guid argument, string argumentName)
      {
        if (argument == Guid.Empty)
        {
          throw new ArgumentException(string.Format("\"{0}\" Cannot be empty Guid.", argumentName), argumentName);
        }
      }

      public static void IsNotEmpty(string argument, string argumentName)
      {
        // Null and whitespace-only text both fail: "  " trims to "" and throws.
        if (string.IsNullOrEmpty((argument ?? string.Empty).Trim()))
        {
          throw new ArgumentException(string.Format("\"{0}\" Cannot be empty.", argumentName), argumentName);
        }
      }

      public static void IsNotOutOfLength(string argument, int length, string argumentName)
      {
        // Length is counted after trimming, so " abc " passes with a length of 3.
        if (argument.Trim().Length > length)
        {
          throw new ArgumentException(string.Format("\"{0}\" no more than {1} characters.", argumentName, length), argumentName);
        }
      }

      public static void IsNotNull(object argument, string argumentName, string message = "")
      {
        if (argument == null)
        {
          throw new ArgumentNullException(argumentName, message);
        }
      }

      public static void IsNotNegative(int argument, string argumentName)
      {
        if (argument < 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegativeOrZero(int argument, string argumentName)
      {
        if (argument <= 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotZero(int argument, string argumentName)
      {
        if (argument == 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegative(long argument, string argumentName)
      {
        if (argument < 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegativeOrZero(long argument, string argumentName)
      {
        if (argument <= 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegative(float argument, string argumentName)
      {
        if (argument < 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegativeOrZero(float argument, string argumentName)
      {
        if (argument <= 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegative(decimal argument, string argumentName)
      {
        if (argument < 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegativeOrZero(decimal argument, string argumentName)
      {
        if (argument <= 0)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotInvalidDate(DateTime argument, string argumentName)
      {
        var min = new DateTime(1900, 1, 1);
        // The upper bound stops at whole milliseconds, so DateTime.MaxValue, which has further
        // ticks, fails this check, as does anything before the year 1900.
        var max = new DateTime(9999, 12, 31, 23, 59, 59, 999);

        if (!(argument >= min && argument <= max))
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotInPast(DateTime argument, string argumentName)
      {
        // Compared with local DateTime.Now at call time; DateTime comparison ignores Kind, so a
        // UTC value is compared as if it were local.
        if (argument < DateTime.Now)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotInFuture(DateTime argument, string argumentName)
      {
        if (argument > DateTime.Now)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }


      public static void IsNotDateTimeMin(DateTime argument, string argumentName)
      {
        if (DateTime.MinValue == argument)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotDateTimeMax(DateTime argument, string argumentName)
      {
        if (DateTime.MaxValue == argument)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegative(TimeSpan argument, string argumentName)
      {
        if (argument < TimeSpan.Zero)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotNegativeOrZero(TimeSpan argument, string argumentName)
      {
        if (argument <= TimeSpan.Zero)
        {
          throw new ArgumentOutOfRangeException(argumentName);
        }
      }

      public static void IsNotEmpty<T>(ICollection<T> argument, string argumentName)
      {
        // A null collection throws ArgumentNullException first, so Count is never read on null.
        IsNotNull(argument, argumentName, "Collection cannot be Null");
        if (argument.Count == 0)
        {
          throw new ArgumentException("Set cannot be empty.", argumentName);
        }
      }

      public static void IsNotOutOfRange(int argument, int min, int max, string argumentName)
      {
        // Both bounds are inclusive: with min 1 and max 5, 5 passes and 6 throws.
        if (argument < min || argument > max)
        {
          throw new ArgumentOutOfRangeException(argumentName,
                                                string.Format("{0} Must be in this interval \"{1}\"-\"{2}\".", argumentName, min, max));
        }
      }

    public static void IsNotExistsFile(string argument, string argumentName)
    {
      // Emptiness is checked first, so a blank path gives the "Cannot be empty" message rather
      // than "file does not exist".
      Check.Argument.IsNotEmpty(argument, argumentName);

      if (!File.Exists(argument))
      {
        throw new ArgumentException($"\"{argumentName}\" file does not exist", argumentName);
      }
    }

    public static void IsNotExistsDirectory(string argument, string argumentName)
    {
      Argument.IsNotEmpty(argument, argumentName);

      // Directory.Exists is false for a path that names a file, so a file path fails here too.
      if (!Directory.Exists(argument))
      {
        throw new ArgumentException($"\"{argumentName}\" Directory does not exist", argumentName);
      }
    }
  }
  }
}
