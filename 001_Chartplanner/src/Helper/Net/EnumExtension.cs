/*
 * Returns the Name from an enum member's DisplayAttribute, falling back to ToString when there is
 * none.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Chartplanner.Helper.Net
{
  public static class EnumExtension
  {
    public static string GetDisplayName(this Enum enumValue)
    {
      // A combined flags value such as "A, B" matches no member and falls back.
      var displayAttribute =
        enumValue.GetType().GetMember(enumValue.ToString()).FirstOrDefault()?.GetCustomAttribute<DisplayAttribute>();

      return displayAttribute?.GetName() ?? enumValue.ToString();
    }
  }
}
