/*
 * Internal exception that LicenseManager throws when a replacement license carries a different
 * ShipId from the current license; the check is skipped while no license is loaded.
 */
using System;
using System.Runtime.Serialization;

namespace Chartplanner.License.Exceptions
{
    [Serializable]
    class LicenseForAnotherVesselException : Exception
    {
        public LicenseForAnotherVesselException()
        {
        }

        public LicenseForAnotherVesselException(string message) : base(message)
        {
        }

        public LicenseForAnotherVesselException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LicenseForAnotherVesselException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
