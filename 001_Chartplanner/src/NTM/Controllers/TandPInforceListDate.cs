/*
 * Reads the date in the root element's this_date attribute of an XML file, by default
 * NtmLocations.TandPInforceFile.
 */
using System;
using System.Globalization;
using System.Xml;
using Chartplanner.Storage.Locations;

namespace Chartplanner.NTM.Controllers
{
    public class TandPInforceListDate
    {
        public DateTime Get(string fileName)
        {

            var document = new XmlDocument();
            document.Load(fileName);

            // ParseExact with the invariant culture accepts only the "d MMMM yyyy" layout, such as
            // "5 March 2024"; any other layout throws.
            return DateTime.ParseExact(document.DocumentElement.Attributes["this_date"].Value, "d MMMM yyyy",
                CultureInfo.InvariantCulture);
        }

        public DateTime Get()
        {
            return Get(NtmLocations.TandPInforceFile);
        }
    }
}
