/*
 * Imports a text list of publication names into the model's selection and returns a summary
 * message. Each line is reduced to a leading name of at most 20 characters and looked up either as
 * paper or as ARCS. Found publications are deduplicated and added in a single call, and names that
 * are not found are listed in the message.
 */
using System.Collections.Generic;
using System.Text;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;

namespace Chartplanner.Manager.TextFileManager
{
    public class ImportText
    {

        public static string Import(string content, IMainModel model)
        {
            // Removes the header row that WriteTextFile writes when descriptions are included, so
            // it is not looked up as a name.
            content = content.Replace("Publication\tDescription\tScale\tExpire date", "");
            // Lines are split on '\n' only; the '\r' of Windows line endings is removed by the
            // Trim below.
            string[] lines = content.Split('\n');
            List<Publication> foundPublications = new List<Publication>();
            StringBuilder sb = new StringBuilder();
            // Paper is the default; only distributor installations are asked which type to use.
            bool isPaper = true;

            if (GlobalSettingsManager.GetSetting(s => s.DistributorChartplanner))
            {
                // Yes selects paper; any other answer imports as ARCS.
                isPaper = new UserInteractionFactory().AskUser.Question("Pub type", "Do you want to import the text list as Paper [YES] or as ARCS [NO]", false, false) == DialogResultEnum.Yes;
            }

            foreach (string item in lines)
            {
                string textLine = item.Trim().ToUpper();
                string combiName = "";
                //max eerste 20 tekst  
                for (int c = 0; c < textLine.Length && c < 20; c++)
                {
                    // Keeps digits, capital letters and parentheses, and keeps a space only when a
                    // digit follows it: "NL 1801 NORTH SEA" gives "NL 1801", then stops at the
                    // space before "N". Because the line is trimmed, a space is never its last
                    // character, so c + 1 stays in range.
                    if ((textLine[c] >= '0' && textLine[c] <= '9') || (textLine[c] >= 'A' && textLine[c] <= 'Z') || (textLine[c] == ' ' && textLine[c + 1] >= '0' && textLine[c + 1] <= '9') || ((textLine[c] == '(') || (textLine[c] == ')')))
                    {
                        combiName += textLine[c];
                    }
                    else
                        c = 1000;
                }

                // A blank line gives an empty name, which is also looked up and, if not found,
                // adds an empty line to the list of misses.
                Publication? foundPublication = model.GetPublicationByName(combiName, isPaper);
                if (foundPublication != null)
                {
                    // A publication named on several lines is added only once, and the count in
                    // the message counts it once.
                    if (!foundPublications.Contains(foundPublication))
                    {
                        foundPublications.Add(foundPublication);
                    }
                }
                else
                {
                    sb.AppendLine(combiName);
                }
            }

            if (foundPublications.Count > 0)
            {
                model.AddSelection(foundPublications);
            }

            // The count is of distinct publications found, for example "3 items imported".
            string resultString = foundPublications.Count > 0 ? foundPublications.Count + " items imported" : "No items imported";

            // Trimming means that misses made up only of blank names do not add the "could not be
            // found" section.
            if (!string.IsNullOrEmpty(sb.ToString().Trim()))
            {
                resultString = resultString + System.Environment.NewLine + System.Environment.NewLine + "The following items could not be found:" + System.Environment.NewLine + sb.ToString().Trim();
            }

            return resultString;
        }
    }
}
