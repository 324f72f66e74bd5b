namespace Chartplanner.Rtz.Common.Models
{
    /// <summary>
    /// Marker for a version's extensions element (1.0 keeps its children as raw elements, 1.1 and
    /// 1.2 as a list of extension elements); converters copy it only within one version.
    /// </summary>
    public interface IExtensions
    {
    }
}
