/*
 * Builds an order XML document, rooted at "order", that holds the application version and catalog
 * date, host system details, the request parameters, license data, the selected publications, NTM
 * outfits for NTM request types, and an optional route. Write saves the document to a file, and
 * GetDofContent returns it as text. Both go through AsDof, which fills an XmlWriter over a
 * StringBuilder and strips the XML declaration before returning. Besides its arguments, AsDof
 * reads shared state from ApplicationInformation, user settings, the license manager and the
 * database entities, so the output depends on that state at the moment of the call.
 */
using Chartplanner.ChartplannerUpdateService;
using Chartplanner.License;
using Chartplanner.Manager.CatalogManager;
using Chartplanner.Manager.CatalogUpdateManager;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Model;
using Chartplanner.Services.OrderService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Chartplanner.Manager.DofManager
{
    public class WriteDofFile : IWriteDofFile
    {
        public void Write(string outputFileName, DofType dofType, string reference, string encValidity, string arcsValidity, IList<Publication> publications, IList<IWaypoint> waypoints, int? ntmYearWeek, string encUpdateCd, string adpValidity,
            bool sendDirectlyToShip = false)
        {
            // AsDof runs to completion before File.WriteAllText is called. An exception while
            // building the document therefore leaves any existing file untouched, and a successful
            // build creates or overwrites outputFileName.
            File.WriteAllText(outputFileName, AsDof(dofType, reference, encValidity, arcsValidity, publications, waypoints, ntmYearWeek, encUpdateCd, adpValidity, sendDirectlyToShip));
        }

        /// <summary>
        /// Returns the order XML as text. A Quotation request becomes a Quote; every other type
        /// becomes an Order. No route or NTM week is written, and "000000" parses to 0, so no
        /// UpdateWeek element is emitted.
        /// </summary>
        public string GetDofContent(SendOrderRequest sendOrderRequest)
        {
            return AsDof(
                sendOrderRequest.OrderType == OrderType.Quotation ? DofType.Quote : DofType.Order, 
                sendOrderRequest.OrderReference, 
                sendOrderRequest.EncValidity,
                sendOrderRequest.ArcsValidity,
                sendOrderRequest.Publications,
                null,
                null,
                "000000",
                sendOrderRequest.AdpValidity,
                sendOrderRequest.SendDirectlyToShip);
        }

        private string AsDof(
            DofType dofType,
            string reference,
            string encValidity,
            string arcsValidity,
            IList<Publication>publications,
            IList<IWaypoint> waypoints,
            int? ntmYearWeek,
            string encUpdateCd,
            string adpValidity,
            bool sendDirectlyToShip = false)
        {
            // The catalog update time is read once, so "databaseUpdatedUntil" and the date inside
            // the "version" text describe the same moment.
            var lastCatalogUpdate = ApplicationInformation.LastCatalogUpdate;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter dofFile = XmlWriter.Create(sb))
            {
                // CP version
                var chartplannerVersion = ApplicationInformation.AssemblyName.Version;
                dofFile.WriteStartElement("order");
                dofFile.WriteStartElement("chartplanner");
                dofFile.WriteElementString("versionNumber", chartplannerVersion.ToString());
                // The round-trip "o" format keeps the full date and time, unlike the
                // day-month-year text in the "version" element below.
                dofFile.WriteElementString("databaseUpdatedUntil", lastCatalogUpdate.ToString("o"));

                var encCatalogType = new EncCatalogTypeFactory().EncCatalogType;
                dofFile.WriteElementString("catalogEncType", encCatalogType.Get);
                dofFile.WriteElementString("version", $"{chartplannerVersion} {encCatalogType.Get} product database updated until {lastCatalogUpdate:dd-MM-yyyy}");

                dofFile.WriteEndElement();

                dofFile.WriteStartElement("dofCreatingApplication");
                dofFile.WriteElementString("DisplayName", ApplicationInformation.AssemblyName.Name);
  
                var version = ApplicationInformation.AssemblyName.Version;
                string cpVersionPartial = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);

                dofFile.WriteElementString("DisplayVersion", cpVersionPartial);
                dofFile.WriteEndElement();

                // A fixed layout marker for this document, written as the text "2".
                dofFile.WriteElementString("dofXmlVersion", 2.ToString());

                // System information
                var systemInformation = SystemInformationFactory.Controllers.GetSystemInformation.Get();
                dofFile.WriteStartElement("systemInformation");
                dofFile.WriteElementString("ComputerName", systemInformation.ComputerName);
                dofFile.WriteElementString("WindowsVersion", systemInformation.WindowsVersion);
                dofFile.WriteElementString("MacAddress", systemInformation.MacAddress);
                // Records when the system information was gathered, as local time in round-trip
                // format including the UTC offset.
                dofFile.WriteElementString("InformationDate", DateTime.Now.ToString("o"));

                dofFile.WriteStartElement("applications");

                // Each application in the system information becomes one application element. An
                // empty list still leaves an empty applications element.
                foreach (Application application in systemInformation.Applications)
                {
                    dofFile.WriteStartElement("application");
                    dofFile.WriteElementString("DisplayName", application.DisplayName);
                    dofFile.WriteElementString("DisplayVersion", application.DisplayVersion);
                    dofFile.WriteEndElement();
                }
                dofFile.WriteEndElement();

                dofFile.WriteEndElement();


                dofFile.WriteElementString("RequestType", dofType.ToString());
                // The ARCS and ADP validity strings are written here as the renewal values. They
                // are reused below as the validity of the matching order lines.
                dofFile.WriteElementString("isArcsRenewal", arcsValidity);
                dofFile.WriteElementString("isAdpRenewal", adpValidity);

                dofFile.WriteElementString("encOrderMonths", encValidity);
                // The order date is the local calendar day only, formatted day-month-year.
                dofFile.WriteElementString("orderdate", DateTime.Today.ToString("dd-MM-yyyy"));
                dofFile.WriteElementString("reference", reference);

                dofFile.WriteElementString("returnemailcc", UserSettingsManager.GetSetting<string>(_ => _.CCMail));

                dofFile.WriteElementString("sendDirectlyToShip", sendDirectlyToShip ? "true" : "false");

                // License elements are written only when a license is loaded. Otherwise nothing
                // appears between sendDirectlyToShip and the update week.
                WriteLicenseValues(dofFile);

                // A numeric encUpdateCd above 1 takes precedence over the NTM week for every
                // request type. "000000" parses to 0 and "1" to 1, so both fall through. A
                // non-numeric value makes int.Parse throw FormatException, and null or empty skips
                // the parse.
                if (!string.IsNullOrEmpty(encUpdateCd) && int.Parse(encUpdateCd) > 1)
                {
                    dofFile.WriteElementString("UpdateWeek", encUpdateCd);
                }
                else if (dofType == DofType.NtmUpdate)
                {
                    // Only an NtmUpdate without a usable encUpdateCd needs the week. Other request
                    // types simply omit UpdateWeek.
                    if (!ntmYearWeek.HasValue)
                    {
                        throw new ArgumentException(nameof(ntmYearWeek));
                    }

                    dofFile.WriteElementString("UpdateWeek", ntmYearWeek.ToString());
                }

                dofFile.WriteStartElement("orderlines");

                // A null publication list still yields an empty orderlines element.
                if (publications != null)
                {
                    foreach (Publication publication in publications)
                    {
                        // Only publications flagged as selected become order lines; the rest of
                        // the list is skipped.
                        if (!publication.IsSelected)
                        {
                            continue;
                        }

                        dofFile.WriteStartElement("item");
                        dofFile.WriteElementString("pubtype", publication.Type.Name);

                        dofFile.WriteElementString("id", publication.Name);

                        // Type names are matched case-insensitively through ToUpper. Types other
                        // than ARCS, ADP and ENC get no validity element.
                        switch (publication.Type.Name.ToUpper())
                        {
                            case "ARCS":
                                dofFile.WriteElementString("validity", arcsValidity);
                                break;
                            case "ADP":
                                dofFile.WriteElementString("validity", adpValidity);
                                break;
                            case "ENC":
                                dofFile.WriteElementString("validity", encValidity);
                                break;
                        }

                        // For Update requests, every line also carries updated_until, taken from
                        // encValidity whatever the publication type.
                        if (dofType == DofType.Update)
                        {
                            dofFile.WriteElementString("updated_until", encValidity);
                        }

                        dofFile.WriteEndElement();
                    }
                }

                dofFile.WriteEndElement(); // orderlines

                // Adding the NTM outfits
                if (dofType == DofType.NtmUpdate || dofType == DofType.NtmSync)
                {
                    // Every stored outfit is listed, with inactive ones included and marked false.
                    // Each outfit's publications are written by name as PAPER items.
                    dofFile.WriteStartElement("ntmOutfits");
                    foreach (var ntmOutfit in DatabaseConnectionManager.Entities.NtmOutfit)
                    {
                        dofFile.WriteStartElement("ntmOutfit");
                        dofFile.WriteElementString("name", ntmOutfit.Name);
                        dofFile.WriteElementString("isActive", ntmOutfit.IsActive ? "true" : "false");
                        dofFile.WriteStartElement("ntmOutfitItems");

                        foreach (var publication in ntmOutfit.Publication)
                        {
                            dofFile.WriteStartElement("item");
                            dofFile.WriteElementString("pubtype", "PAPER");
                            dofFile.WriteElementString("id", publication.PublicationName);

                            dofFile.WriteEndElement();
                        }
                        dofFile.WriteEndElement();

                        dofFile.WriteEndElement();
                    }
                    dofFile.WriteEndElement();
                }

                // A route element appears only when waypoints are passed. GetDofContent passes
                // null, so its output never contains one.
                if (waypoints != null)
                {
                    dofFile.WriteStartElement("route");
                    foreach (IWaypoint waypoint in waypoints)
                    {
                        dofFile.WriteStartElement("waypoint");
                        // Position keeps longitude in X and latitude in Y. Invariant culture keeps
                        // a dot as the decimal separator, giving 52.375 rather than 52,375 under a
                        // comma culture.
                        dofFile.WriteAttributeString("lat", waypoint.Position.Y.ToString(CultureInfo.InvariantCulture));
                        dofFile.WriteAttributeString("lon", waypoint.Position.X.ToString(CultureInfo.InvariantCulture));
                        // Only great-circle legs are marked. Any other leg type omits the legtype
                        // attribute.
                        if (waypoint.LegType == LegType.GreatCircle)
                        {
                            dofFile.WriteAttributeString("legtype", "GC");
                        }

                        dofFile.WriteEndElement();
                    }
                    dofFile.WriteEndElement();
                }

                dofFile.WriteEndElement();

                dofFile.WriteEndDocument();
                // Close flushes the writer's buffer into the StringBuilder. Reading sb before this
                // point could return incomplete text.
                dofFile.Close();
                var dofFileContent = sb.ToString();
                // Removes the first span from "<?" through "?>", which is the leading XML
                // declaration. The +2 covers the two closing characters: with "<?" at 0 and "?>"
                // at 37, 39 characters are removed from index 0.
                var openBracketIndex = dofFileContent.IndexOf("<?");
                var closeBracketIndex = dofFileContent.IndexOf("?>");
                return dofFileContent.Remove(openBracketIndex, closeBracketIndex - openBracketIndex + 2);
            }
        }

        private void WriteLicenseValues(XmlWriter dofFile)
        {
            // Returns without writing anything when unlicensed, so the three license elements
            // appear together or not at all.
            if (!LicenseFactory.Manager.IsLicensed) return;
            
            dofFile.WriteElementString("vesselname", LicenseFactory.Manager.CurrentLicense.ShipName);
            dofFile.WriteElementString("licencenumber", LicenseFactory.Manager.CurrentLicense.ShipId.ToString());
            // IDs below 1000000 are labelled SCHEEPSID and all others IMO. For example, 12345
            // gives SCHEEPSID and 9123456 gives IMO.
            dofFile.WriteElementString("licencenumbertype", LicenseFactory.Manager.CurrentLicense.ShipId < 1000000 ? "SCHEEPSID" : "IMO");
        }
    }
}
