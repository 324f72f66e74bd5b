/*
 * Validation through data annotations. One method checks a single object and the other also walks
 * into its members. Failures are added to the caller's results collection, and the context items
 * are optional.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Chartplanner.Helper.Net
{
    public interface IDataAnnotationsValidator
    {
        bool TryValidateObject(object obj, ICollection<ValidationResult> results, IDictionary<object, object> validationContextItems = null);
        bool TryValidateObjectRecursive<T>(T obj, List<ValidationResult> results, IDictionary<object, object> validationContextItems = null);
    }
}
