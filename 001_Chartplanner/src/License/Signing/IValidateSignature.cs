/*
 * Validates a signature against its data; the method returns no value.
 */
namespace Chartplanner.License.Signing
{
    internal interface IValidateSignature
    {
        void Validate(string data, string signature);
    }
}
