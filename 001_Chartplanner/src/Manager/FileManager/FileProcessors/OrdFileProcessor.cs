/*
 * Reads an .ord order file and adds the ENC publications it names to the selection. Map visuals
 * and route changes stay suspended for the whole run, and route changes are restored in finally,
 * even on early return or error. Unknown cell names are gathered and reported in one dialog while
 * the known ones are still added. Any exception is shown as a corrupt-file error instead of
 * propagating.
 */
using Chartplanner.Helper.Net;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Mapping;
using Chartplanner.Model;
using ChartplannerMapping;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.FileManager.FileProcessors
{

    class OrdFileProcessor : IFileProcessor
    {
        readonly IMainModel _mainModel;
        readonly IMappingControl _mappingControl;

        public OrdFileProcessor(IMainModel mainModel, IMappingControl mappingControl)
        {
            _mainModel = mainModel;
            _mappingControl = mappingControl;
        }

        public void ProcessFile(string path)
        {
            try
            {
                using (new VisualActionsSuspender())
                {
                    _mappingControl.RouteChangesAreSuspended = true;
                    if (!File.Exists(path))
                    {
                        new UserInteractionFactory().Error.Show("Could not load File",
                            "Could not load File" + Environment.NewLine + "File " + path + " is missing", Environment.StackTrace);
                        return;
                    }

                    var lines = File.ReadAllLines(path);

                    var publications = new List<Publication>();
                    string wrongEncs = "";
                    foreach (string line in lines)
                    {
                        // Each line is read as name,period; for example "GB123456, 12" gives enc
                        // GB123456 and period 12. Lines with fewer than two fields are ignored.
                        var lineparts = line.Split(',');
                        if (lineparts.Length >= 2)
                        {
                            var enc = lineparts[0].Trim();
                            var period = lineparts[1].Trim();
                            int orderinterval;
                            // The parse result is not checked: a non-numeric period such as "abc"
                            // leaves orderinterval at 0, and since period is non-empty, 0 is the
                            // value saved.
                            Int32.TryParse(period.Trim(), out orderinterval);

                            // The lookup adds an ENC prefix, so GB123456 is looked up as
                            // ENCGB123456.
                            var pub = _mainModel.GetPublicationByTypeAndName("ENC" + enc);
                            if (pub != null)
                            {
                                // Only the working set is checked. A cell already in it is skipped
                                // along with its period, and a cell listed twice in the file is
                                // added to the list twice.
                                if (_mainModel.WorkingSet.Any(p => p.Id == pub.Id) == false)
                                {
                                    publications.Add(pub);

                                    if (!string.IsNullOrEmpty(period))
                                    {
                                        // Written for every new matching line, so the period from
                                        // the last such line is the one that remains.
                                        VesselSettingsManager.SaveSetting(v => v.EncOrderPeriod = orderinterval);
                                    }
                                }
                            }
                            else
                            {
                                wrongEncs += Environment.NewLine + "   ENC - " + enc;
                            }

                        }
                    }

                    if (!string.IsNullOrWhiteSpace(wrongEncs))
                    {
                        Mouse.OverrideCursor = null;
                        string information = "There are unknown publications in the ord file." + Environment.NewLine
                                              + "Please review the publication selection." + Environment.NewLine;
                        string details = "The following publications could not be found:"
                                         + wrongEncs + Environment.NewLine + Environment.NewLine;
                        new UserInteractionFactory().Error.Show(information, details, Environment.StackTrace);
                    }

                    // Runs even when some names were unknown, and with an empty list when none
                    // matched.
                    _mainModel.AddSelection(publications);

                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                new UserInteractionFactory().Error.Show("Corrupt ord file",
                    "Cannot open the corrupt ord file." + Environment.NewLine
                                              + ExceptionExtention.ExceptionMessagesToString(ex), ExceptionExtention.ExceptionToString(ex));
            }
            finally
            {
                _mappingControl.RouteChangesAreSuspended = false;
            }
        }
    }
}
