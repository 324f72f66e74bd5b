/*
 * Reads DOF order files, an XML format with lowercase element names, into application state. Read
 * imports an order: it may switch the active license through the fleet manager service, saves
 * vessel and user settings, adds found publications to the model's selection and adds route
 * waypoints. Read shows problems in dialogs rather than throwing them. ReadNtmOutfit instead
 * builds NtM outfits by matching items against the database, and throws ReadDofFileException for
 * unusable files. Both pass the text through the same ampersand repair first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Chartplanner.Helper.Net;
using Chartplanner.Model;
using Chartplanner.Manager.Settings;
using Chartplanner.DbModel;
using Chartplanner.Manager.CatalogUpdateManager.Repository;
using System.Windows.Input;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Storage;
using Chartplanner.Services.FleetManagerService;

namespace Chartplanner.Manager.DofManager
{
    public class ReadDofFile
    {
        /// <summary>
        /// Read sets this once the file exists and is non-empty, before parsing, so it holds the
        /// path even when the contents turn out to be corrupt. Read never clears it.
        /// </summary>
        public static string MostRecentLoadedDofFile { get; set; }

        /// <summary>
        /// Reads the NtM outfits from a DoF file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static List<NtmOutfit> ReadNtmOutfit(string fileName)
        {
            // The checked cases below throw ReadDofFileException. XML parse errors and missing
            // child elements surface as other exception types.
            if (!File.Exists(fileName))
            {
                throw new ReadDofFileException("Could not load File.\r\n" + "File: " + fileName + " is not found!");
            }

            List<NtmOutfit> listNtmOutfit = new List<NtmOutfit>();
            var filename = new TempPathFactory().TempPathController.GetTempFileName();

            String contents = File.ReadAllText(fileName);
            if (string.IsNullOrEmpty(contents))
            {
                throw new ReadDofFileException("The dof file " + fileName + " is empty");
            }

            // Text that contains neither version=" nor &amp; gets every & escaped and its CRLF
            // pairs removed. The result is written to a temp file and parsed from there, so
            // <name>A & B</name> becomes <name>A &amp; B</name>. Text matching either marker is
            // parsed unchanged from the original path.
            if (!contents.Contains("version=\"") && !contents.Contains("&amp;"))
            {
                contents = contents.Replace("&", "&amp;");
                contents = contents.Replace("\r\n", "");

                File.WriteAllText(filename, contents);
            }
            else
            {
                filename = fileName;
            }

            XDocument doc = XDocument.Load(filename);

            if (doc.Element("order") == null)
            {
                throw new ReadDofFileException(Path.GetFileName(filename) + " is not a valid Chartplanner DOF file");
            }

            // see if the dof file contains the ntmoutfits to load
            if (doc.Element("order").Element("ntmOutfits") == null)
            {
                throw new ReadDofFileException("The DOF file you try to open does not contain a NtM outfit.\r\nAn option is to open the dof file using File > Open, then use the 'Import pub. selection' to import the publications in the selected outfit.");
            }

            foreach (XElement ntmOutfitNode in doc.Element("order").Element("ntmOutfits").Elements())
            {
                // isActive is true only for "true" or "1", in any casing. The name, isActive and
                // ntmOutfitItems elements must exist, or a NullReferenceException propagates.
                NtmOutfit ntmOutfit = new NtmOutfit() { Name = ntmOutfitNode.Element("name").Value, IsActive = ((ntmOutfitNode.Element("isActive").Value.ToLower() == "true") || (ntmOutfitNode.Element("isActive").Value.ToLower() == "1")) };
                // The outfit is added to the list before its items are filled in. The list holds
                // the same instance, so the publications added below appear in it.
                listNtmOutfit.Add(ntmOutfit);

                foreach (XElement e in ntmOutfitNode.Element("ntmOutfitItems").Elements())
                {
                    string pubtype = e.Element("pubtype").Value.ToUpper();
                    string pubId = e.Element("id").Value.ToUpper();
                    // Matches against the database entities, not the model, by type and name
                    // uppercased on both sides. The first match is taken, and items with no match
                    // are skipped silently.
                    Chartplanner.DbModel.Publication publication = DatabaseConnectionManager.Entities.Publication.FirstOrDefault(p => p.Type.ToUpper() == pubtype && p.PublicationName.ToUpper() == pubId);
                    if (publication != null)
                    {
                        ntmOutfit.Publication.Add(publication);
                    }
                }
            }

            return listNtmOutfit;
        }

        /// <summary>
        /// Reads a DoF file into the given model
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="model"></param>
        public static void Read(string fileName, IMainModel model)
        {
            // Read reports problems through dialogs and returns normally, so callers get no
            // failure signal.
            if (!File.Exists(fileName))
            {
                new UserInteractionFactory().Error.Show("Could not load File", "Could not load File\r\n" + "File " + fileName + " is missing", Environment.StackTrace);
                return;
            }

            String contents = File.ReadAllText(fileName);
            if (string.IsNullOrEmpty(contents))
            {
                new UserInteractionFactory().InformUser.Inform(new InformUserRequest() { Message = "The dof file is empty", Title = "Empty file" });
                return;
            }

            MostRecentLoadedDofFile = fileName;
            string filename;
            // Same repair as in ReadNtmOutfit, except that a temp file name is requested only when
            // the repair is applied.
            if (!contents.Contains("version=\"") && !contents.Contains("&amp;"))
            {
                contents = contents.Replace("&", "&amp;");
                contents = contents.Replace("\r\n", "");
                filename = new TempPathFactory().TempPathController.GetTempFileName();

                File.WriteAllText(filename, contents);
            }
            else
            {
                filename = fileName;
            }

            // Sections are applied one after another as they are read. An exception midway
            // therefore leaves earlier effects in place and skips the rest: the license switch,
            // saved settings, the added selection and waypoints.
            try
            {
                XDocument doc = XDocument.Load(filename);

                XElement xmlOrder = doc.Element("order");
                if (xmlOrder == null)
                {
                    // A file with no order root returns without any message.
                    return;
                }
                string catalogType = "";
                string dofFileVersion = "";

                XElement xmlChartplanner = xmlOrder.Element("chartplanner");
                if (xmlChartplanner != null)
                {
                    XElement xmlVersion = xmlChartplanner.Element("version");
                    if (xmlVersion != null)
                    { 
                        dofFileVersion = xmlVersion.Value;
                    }
                    var openedDofCatalogType = xmlChartplanner.Element("catalogEncType")?.Value;
                    // Without a catalogEncType element the type is inferred from the version text:
                    // "primar" in any casing gives Primar, otherwise AVCS, so version "Primar 2"
                    // gives Primar. If the chartplanner element is absent, catalogType stays empty
                    // and the mismatch check below is skipped.
                    openedDofCatalogType = openedDofCatalogType == null ? dofFileVersion.ToLower().Contains("primar") ? "Primar" : "AVCS" : openedDofCatalogType;
                    catalogType = openedDofCatalogType;
                }

                IEncCatalogType catalog = new EncCatalogTypeFactory().EncCatalogType;

                // Runs before any setting is saved or any publication is added. It returns quietly
                // when the licence elements are incomplete.
                HandleDofFileImpersonation(xmlOrder);

                // A missing reference element stores an empty string, overwriting any earlier
                // order reference.
                VesselSettingsManager.SaveSetting(v => v.OrderReference = xmlOrder.Element("reference")?.Value ?? string.Empty);
                // The comparison with the installed catalog type ignores case. A mismatch only
                // informs the user, and the import continues.
                if (!string.IsNullOrWhiteSpace(catalogType) && !string.Equals(catalog.Get, catalogType, StringComparison.CurrentCultureIgnoreCase))
                {
                    Mouse.OverrideCursor = null; //restore cursor to default

                    string mismatchSubject = "Not a matching catalog type!";
                    string mismatchMsg = "The opened dof file is of catalog type '" + catalogType + "', but yours is of type '" + catalog.DisplayName + "'!" + Environment.NewLine
                        + "Please review the publication selection. Consider updating your catalog type. This mismatch may lead to unexpected results." + Environment.NewLine;
                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest() { Message = mismatchMsg, Title = mismatchSubject });
                }


                // list all stuff that is in the dof file
                if (xmlOrder.Element("orderlines") != null)
                {
                    IEnumerable<XElement> items = doc.Element("order").Element("orderlines").Elements().Where(el => el.Name == "item");

                    List<Chartplanner.Model.Publication> selection = new List<Chartplanner.Model.Publication>();

                    string notFoundString = "";
                    foreach (XElement item in items)
                    {
                        // The key is the uppercased pubtype followed by the id as written; unlike
                        // ReadNtmOutfit, the id is not uppercased here.
                        Chartplanner.Model.Publication publication = model.GetPublicationByTypeAndName(item.Element("pubtype").Value.ToUpper() + item.Element("id").Value);

                        if (publication != null)
                        {
                            // Publications already in the working set are not re-added, and their
                            // validity does not change the order settings.
                            if (model.WorkingSet.All(p => p.Id != publication.Id))
                            {
                                selection.Add(publication);

                                if (publication.Type.Name == "ENC")
                                {
                                    if (item.Element("validity") != null)
                                    {
                                        string periode = item.Element("validity").Value;
                                        if (!string.IsNullOrEmpty(periode))
                                        {
                                            // Saved per line, so the last ENC line's validity
                                            // wins. A non-numeric validity throws and ends in the
                                            // corrupt-file dialog.
                                            VesselSettingsManager.SaveSetting(v => v.EncOrderPeriod = int.Parse(periode));
                                        }
                                    }
                                }
                                else if (publication.Type.Name == "ARCS")
                                {
                                    
                                    if (item.Element("validity") != null)
                                    {
                                        string periode = item.Element("validity").Value;
                                        if (!string.IsNullOrEmpty(periode))
                                        {
                                            VesselSettingsManager.SaveSetting(v => v.ArcsOrderTypeIsRenewal = int.Parse(periode) > 0);
                                        }
                                    }
                                }
                                else if (publication.Type.Name == "ADP")
                                {
                                    // Unlike ENC and ARCS, an ADP line without validity still sets
                                    // renewal, because periode defaults to 1 and 1 > 0.
                                    string periode = "1";
                                    XElement validity = item.Elements().Where(e => e.Name == "validity").FirstOrDefault();
                                    if (validity != null)
                                    {
                                        periode = validity.Value;
                                    }
                                    if (!string.IsNullOrEmpty(periode))
                                    {
                                        VesselSettingsManager.SaveSetting(v => v.AdpOrderTypeIsRenewal = int.Parse(periode) > 0);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each unknown line is listed indented on its own line as TYPE - id.
                            notFoundString += Environment.NewLine + "   " + item.Element("pubtype").Value.ToUpper() + " - " + item.Element("id").Value;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(notFoundString))
                    {
                        Mouse.OverrideCursor = null; //restore cursor to default

                        string title = "There are unknown publications in the dof file." + Environment.NewLine + "Please review the publication selection." + Environment.NewLine;
                        string msg = "Consider updating the catalog." + Environment.NewLine
                            + "The dof file version: '" + dofFileVersion + "' " + Environment.NewLine + Environment.NewLine + "The following publications could not be found:" +
                            notFoundString + Environment.NewLine + Environment.NewLine;
                        // Shown as an error dialog, but the publications that were found are still
                        // added below.
                        new UserInteractionFactory().Error.Show(title, msg, Environment.StackTrace);
                    }

                    model.AddSelection(selection);
                }

                // Read after the order lines, so this order-level flag overrides any ARCS renewal
                // derived from item validity. "1" or "true" in any casing gives true, and any
                // other text gives false.
                if (xmlOrder.Element("isArcsRenewal") != null)
                {
                    var value = doc.Element("order").Element("isArcsRenewal").Value;
                    VesselSettingsManager.SaveSetting(v => v.ArcsOrderTypeIsRenewal = value == "1" || value.ToLower() == "true");
                }

                // Same rule as isArcsRenewal; this overrides any ADP renewal set by the order
                // lines.
                if (doc.Element("order").Element("isAdpRenewal") != null)
                {
                    var value = doc.Element("order").Element("isAdpRenewal").Value;
                    VesselSettingsManager.SaveSetting(v => v.AdpOrderTypeIsRenewal = value == "1" || value.ToLower() == "true");
                }

                if (xmlOrder.Element("returnemailcc") != null)
                {
                    // Stored in the user settings rather than the vessel settings.
                    UserSettingsManager.SaveSetting(u => u.CCMail = xmlOrder.Element("returnemailcc").Value);
                }

                if (xmlOrder.Element("EncUpdateCd") != null)
                {
                    int year;
                    int week;
                    // The first four characters are the year and the next two the week, so
                    // "123456" gives year 1234 and week 56. Each part is saved only if it parses.
                    // A value shorter than six characters makes Substring throw, which ends in the
                    // corrupt-file dialog.
                    if (Int32.TryParse(xmlOrder.Element("EncUpdateCd").Value.Substring(0, 4), out year))
                    {
                        VesselSettingsManager.SaveSetting(v => v.UpdateCdYear = year);
                    }
                    if (Int32.TryParse(xmlOrder.Element("EncUpdateCd").Value.Substring(4, 2), out week))
                    {
                        VesselSettingsManager.SaveSetting(v => v.UpdateCdWeek = week);
                    }
                }

                // list all stuff that is in the dof file
                if (xmlOrder.Element("route") != null)
                {
                    IEnumerable<XElement> items = doc.Element("order").Element("route").Elements().Where(el => el.Name == "waypoint");

                    foreach (XElement item in items)
                    {
                        var legTypeAttribute = item.Attribute("legtype");
                        LegType legType = LegType.RhumbLine;
                        if (legTypeAttribute != null)
                        {
                            // Only "GC", in any casing, selects great circle; a missing or
                            // different legtype leaves rhumb line.
                            if (legTypeAttribute.Value.ToUpper() == "GC")
                            {
                                legType = LegType.GreatCircle;
                            }
                        }

                        // Parsed with the invariant culture, so "52.5" reads the same under any
                        // system locale. lon becomes X and lat becomes Y.
                        double x = Double.Parse(item.Attribute("lon").Value, System.Globalization.CultureInfo.InvariantCulture);
                        double y = Double.Parse(item.Attribute("lat").Value, System.Globalization.CultureInfo.InvariantCulture);

                        // Each waypoint takes the current default speed and is added in document
                        // order.
                        Waypoint waypoint = new Waypoint(new System.Windows.Point(x, y), legType, VesselSettingsManager.GetSetting(v => v.DefaultSpeed));

                        model.AddWaypoint(waypoint);
                    }
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null; //restore cursor to default

                // The dialog shows both the joined exception messages and the full exception text;
                // the exception is not rethrown.
                var exMessages = ex.ExceptionMessagesToString();
                new UserInteractionFactory().Error.Show("Corrupt dof file", "Cannot open the corrupt Dof file." + Environment.NewLine + exMessages, ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Switches the active license to the one named in the order, unless the number is the own
        /// ship's.
        /// </summary>
        private static void HandleDofFileImpersonation(XElement xmlOrder)
        {
            try
            {
                if (!HasAllInformationToDoImpersonation(xmlOrder))
                {
                    return;
                }
                var licenseKeynumberType = xmlOrder.Element("licencenumbertype").Value.ToUpper();
                var tmpLicenseKeynumber = int.Parse(xmlOrder.Element("licencenumber").Value);
                var vesselName = xmlOrder.Element("vesselname").Value;
                // A SCHEEPSID number carries no IMO, and any other type uses the number as the IMO
                // as well. These are the two types DofFileWriter writes.
                int? imo = licenseKeynumberType == "SCHEEPSID" ? (int?)null : tmpLicenseKeynumber;

                // Compared with the own license's ShipId; a match leaves the license unchanged.
                if (tmpLicenseKeynumber == Chartplanner.License.LicenseFactory.Manager.OwnLicense.ShipId)
                {
                    return;
                }

                // If the service returns a license, that license is used and the user is told the
                // new ship name. Otherwise the raw number, IMO and vessel name are used without
                // any notice.
                var impersonationDetails =
                    FleetManagerServiceFactory.FleetManagerServiceManager.GetImpersonationDetails(tmpLicenseKeynumber);
                var cpLicense = impersonationDetails?.CpLicense;
                    
                if (cpLicense != null)
                {
                    Chartplanner.License.LicenseFactory.Manager.Impersonate(cpLicense);

                    new UserInteractionFactory().InformUser.Inform(new InformUserRequest()
                    {
                        Title = "Switched to another license",
                        Message = "Chartplanner is now using the " + Chartplanner.License.LicenseFactory.Manager.CurrentLicense.ShipName + " license."
                    });
                    return;
                }

                Chartplanner.License.LicenseFactory.Manager.Impersonate(tmpLicenseKeynumber, imo, vesselName, null);
            }
            catch (NotSupportedException ex)
            {
                // Only NotSupportedException is handled here; other exceptions reach the catch in
                // Read and show the corrupt-file dialog.
                new UserInteractionFactory().Error.Show("Skipping the license switch because this is not supported", ex);
            }
        }

        /// <summary>
        /// True only when licencenumbertype, vesselname and a licencenumber that parses as an int
        /// are all present, so the int.Parse in the caller cannot fail.
        /// </summary>
        private static bool HasAllInformationToDoImpersonation(XElement xmlOrder)
        {
            return xmlOrder.Element("licencenumbertype") != null
                   && xmlOrder.Element("licencenumbertype").Value != null
                   && xmlOrder.Element("licencenumber") != null
                   && xmlOrder.Element("licencenumber").Value != null &&
                   int.TryParse(xmlOrder.Element("licencenumber").Value, out _)
                   && xmlOrder.Element("vesselname") != null;
        }
    }
}
