using System;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;

namespace Chartplanner.Manager.DofManager
{
    /// <summary>
    /// Class to create and serialise Dobfile Update the Application
    /// </summary>
    public class Dof3
    {
        /// <summary>
        /// Serialised by DataContractJsonSerializer, so property names become the JSON keys.
        /// Renaming a property changes the file format.
        /// </summary>
        public Int32 Version { get; set; }
        public String Type { get; set; }
        public String LicenceNumberType { get; set; }
        public String LicenceNumber { get; set; }
        public DateTime DateFrom { get; set; }
        public Boolean UseAvcs { get; set; }
    }
}
