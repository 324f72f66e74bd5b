/*
 * Imports a publication selection from an XML order file into the main model. Open first checks
 * that the file exists and that its raw text contains a fixed namespace marker. It then walks the
 * Order/Items/Item elements and resolves each item to a publication through the model. Along the
 * way it saves the ENC order period and the ARCS/ADP renewal settings. Found publications go to
 * AddSelection in one call, and part numbers that could not be resolved are reported afterwards in
 * one informational message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Chartplanner.Helper.Net;
using Chartplanner.Model;
using Chartplanner.Manager.Settings;

namespace Chartplanner.Manager.DofManager
{
    public class ChartCoFile
    {
        /// <summary>
        /// Opens the dof file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="model"></param>
        public static void Open(string filename, IMainModel model)
        {
            if (!File.Exists(filename))
            {
                new UserInteractionFactory().Error.Show("Could not load File", "Could not load File" + Environment.NewLine + filename + " is missing", Environment.StackTrace);
                return;
            }

            string missingLines = "";

            // Files without this namespace marker are ignored without any message. The check is a
            // plain substring test on the whole text, not a check of the root element.
            if (File.ReadAllText(filename).Contains("xmlns=\"http://www.chartco.com/passagemanager"))
            {
                if (string.IsNullOrEmpty(File.ReadAllText(filename)))
                {
                    new UserInteractionFactory().InformUser.Inform(new UserInteraction.InformUserRequest() { Title = "Empty file", Message = "The Dof file is empty" });
                    return;
                }

                try
                {
                    XDocument Doc = XDocument.Load(filename);

                    // The namespace comes from the root's xmlns attribute, so the lookups below
                    // match whatever default namespace the file declares. A root without xmlns
                    // throws here and ends in the corrupt-file message.
                    XNamespace nsSys = Doc.Elements().First().Attribute("xmlns").Value;

                    // A file with no Order root returns silently.
                    if (Doc.Element(nsSys + "Order") == null)
                    {
                        return;
                    }

                    if (Doc.Element(nsSys + "Order").Element(nsSys + "Items") != null)
                    {
                        IEnumerable<XElement> items = Doc.Element(nsSys + "Order").Element(nsSys + "Items").Elements().Where(el => el.Name == nsSys + "Item");

                        var selection = new List<Publication>();

                        foreach (var item in items)
                        {
                            // The lookup key is the uppercased part type, with AVCS renamed to
                            // ENC, followed by the part number as written. For example, PartType
                            // "avcs" with PartNumber "GB1234" gives "ENCGB1234".
                            var type = item.Attribute("PartType").Value.ToUpper() == "AVCS" ? "ENC" : item.Attribute("PartType").Value.ToUpper();

                            var publication = model.GetPublicationByTypeAndName(type + item.Attribute("PartNumber").Value);

                            if (publication != null)
                            {
                                // Period defaults to 12 when the attribute is absent. Settings are
                                // saved per item, so the last item of a type wins. A non-numeric
                                // period throws in int.Parse and aborts the import.
                                var periode = "12";
                                if (item.Attribute("Period") != null)
                                {
                                    periode = item.Attribute("Period").Value;
                                }
                                selection.Add(publication);

                                if (publication.Type.Name == "ENC")
                                {
                                    if (!string.IsNullOrEmpty(periode))
                                    {
                                        VesselSettingsManager.SaveSetting(v => v.EncOrderPeriod = int.Parse(periode));
                                    }
                                }
                                else if (publication.Type.Name == "ARCS")
                                {
                                    if (!string.IsNullOrEmpty(periode))
                                    {
                                        // Any period above zero means renewal: 12 gives true, 0
                                        // gives false.
                                        VesselSettingsManager.SaveSetting(v => v.ArcsOrderTypeIsRenewal = int.Parse(periode) > 0);
                                    }
                                }
                                else if (publication.Type.Name == "ADP")
                                {
                                    if (!string.IsNullOrEmpty(periode))
                                    {
                                        VesselSettingsManager.SaveSetting(v => v.AdpOrderTypeIsRenewal = int.Parse(periode) > 0);
                                    }
                                }
                            }
                            else
                            {
                                // Only the part number is recorded, one per line, for the summary
                                // shown after the loop.
                                missingLines += item.Attribute("PartNumber").Value + Environment.NewLine;
                            }
                        }

                        // Called once with every publication found; an exception earlier in the
                        // loop means nothing is added.
                        model.AddSelection(selection);
                    }

                }
                catch (Exception ex)
                {
                    // After this return the missing-item summary below is not shown.
                    new UserInteractionFactory().Error.Show("Corrupt Xml file", "Cannot open the corrupt Xml file.", ex.ExceptionToString());
                    return;
                }

                if (!string.IsNullOrEmpty(missingLines))
                {
                    new UserInteractionFactory().InformUser.Inform(new UserInteraction.InformUserRequest()
                    {
                        Title = "Import complete",
                        Message = "Import done. Click 'Show details' for more information",
                        Details = Environment.NewLine + Environment.NewLine + "The following items could not be found:" + Environment.NewLine + missingLines
                    });
                }
            }
        }
    }
}
