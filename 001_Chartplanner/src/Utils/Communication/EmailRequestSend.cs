using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.Utils.Communication
{
    /// <summary>
    /// Attachment keys are file paths and values are display names, following how EmailController
    /// passes them to AddFile.
    /// </summary>
    public class EmailRequestSend
    {
        public override string ToString()
        {
            var forPrint = "To: " + string.Join("; ", To) + System.Environment.NewLine +
                           "Subject: " + Subject + System.Environment.NewLine +
                           "Message body:" + System.Environment.NewLine +
                           Note + System.Environment.NewLine;
            // The header is added only when attachments exist; the loop below still requires
            // Attachments to be non-null.
            if ((Attachments != null) && (Attachments.Count > 0))
            {
                forPrint += System.Environment.NewLine + "Attachment(s):" + System.Environment.NewLine;
            }
            foreach (var attachment in Attachments)
            {
                forPrint += attachment.Value + " as " + attachment.Key + System.Environment.NewLine;
            }
            return forPrint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailRequestSend"/> class.
        /// </summary>
        public EmailRequestSend()
        {
            this.To = new List<string>();
            this.Attachments = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets To.
        /// </summary>
        public IList<string> To { get; set; }

        /// <summary>
        /// Gets or sets Subject.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets Note.
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets Attachments.
        /// </summary>
        public IDictionary<string, string> Attachments { get; set; }
    }
}
