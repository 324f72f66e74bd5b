/*
 * Detects Nullable<T> properties and fields by searching for "Nullable`" in the type's simple
 * name, so int? (Nullable`1) matches and string does not.
 */
using System;
using System.Reflection;

namespace Chartplanner.Helper.Net
{
  public static class PropertyInfoExtension
  {
    public static bool IsNullableProperty(this PropertyInfo propertyInfo)
    {
      return propertyInfo.PropertyType.Name.IndexOf("Nullable`", StringComparison.Ordinal) > -1;
    }

    public static bool IsNullableField(this FieldInfo fieldInfo)
    {
      return fieldInfo.FieldType.Name.IndexOf("Nullable`", StringComparison.Ordinal) > -1;
    }
  }
}
