/*
 * Validates objects with DataAnnotations attributes and can also walk their reference-typed
 * properties and collection items. The public recursive method starts a fresh visited set that is
 * shared through the whole walk. Errors from nested objects are copied into the caller's list,
 * with the property name prefixed to each member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Chartplanner.Helper.Net
{
    public class DataAnnotationsValidator : IDataAnnotationsValidator
    {
        public bool TryValidateObject(
            object obj,
            ICollection<ValidationResult> results,
            IDictionary<object, object> validationContextItems = null)
        {
            // With validateAllProperties set to true, every validation attribute on the properties
            // is checked, not only Required.
            return Validator.TryValidateObject(
                obj, new ValidationContext(obj, null, validationContextItems),
                results, validateAllProperties: true);
        }

        public bool TryValidateObjectRecursive<T>(
            T obj,
            List<ValidationResult> results,
            IDictionary<object, object> validationContextItems = null)
        {
            return TryValidateObjectRecursive(
                obj, results, validatedObjects: new HashSet<object>(), validationContextItems: validationContextItems);
        }

        private bool TryValidateObjectRecursive<T>(
            T obj,
            List<ValidationResult> results,
            ISet<object> validatedObjects,
            IDictionary<object, object> validationContextItems = null)
        {
            //short-circuit to avoid infinite loops on cyclical object 
            //graphs
            if (validatedObjects.Contains(obj))
            {
                // A repeated object adds no results and counts as valid, so in a cycle A -> B -> A
                // each object is validated once.
                return true;
            }

            validatedObjects.Add(obj);
            var result = TryValidateObject(obj, results, validationContextItems);

            // Only readable, non-indexed properties without SkipRecursiveValidation are walked.
            var properties = obj.GetType().GetProperties()
                .Where(prop => prop.CanRead
                && !prop.GetCustomAttributes(typeof(SkipRecursiveValidation), false).Any()
                && prop.GetIndexParameters().Length == 0).ToList();

            // Strings are left out so they are not walked as character sequences. Value-type
            // properties are never recursed into.
            var complexProperties = properties.Where(p => p.PropertyType != typeof(string) && !p.PropertyType.IsValueType);

            foreach (var complexProperty in complexProperties)
            {
                // The value is read again by property name from the runtime type of obj.
                var value = GetPropertyValue(obj, complexProperty.Name);

                if (value == null)
                {
                    continue;
                }

                if (value is System.Collections.IEnumerable)
                {
                    foreach (var item in ((System.Collections.IEnumerable)value))
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        // Each item gets its own list so its errors can be relabelled. Items are
                        // not indexed, so an error on Name in any element of Items is reported as
                        // "Items.Name".
                        var itemResults = new List<ValidationResult>();

                        if (!TryValidateObjectRecursive(item, itemResults, validatedObjects, validationContextItems))
                        {
                            result = false;

                            foreach (var validationResult in itemResults)
                            {
                                results.Add(new ValidationResult(validationResult.ErrorMessage, validationResult.MemberNames.Select(x => complexProperty.Name + "." + x)));
                            }

                        }

                    }
                }
                else
                {

                    var nestedResults = new List<ValidationResult>();
                    if (!TryValidateObjectRecursive(value, nestedResults, validatedObjects, validationContextItems))
                    {
                        result = false;

                        foreach (var validationResult in nestedResults)
                        {
                            // Errors on nested objects are prefixed the same way; for example,
                            // Street on property Address becomes "Address.Street". Results with no
                            // member names keep none.
                            results.Add(new ValidationResult(validationResult.ErrorMessage, validationResult.MemberNames.Select(x => complexProperty.Name + "." + x)));
                        }
                    }
                }

            }
          
            return result;
        }

        private object GetPropertyValue(
            object o,
            string propertyName)
        {
            object propertyValue = string.Empty;
            PropertyInfo propertyInfo = o.GetType().GetProperty(propertyName);

            if (propertyInfo != null)
            {
                propertyValue = propertyInfo.GetValue(o, null);
            }

            return propertyValue;
        }
    }
}
