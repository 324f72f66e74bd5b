/*
 * Maps one replacement entry: a ReplacementPublication name linked through PublicationId and the
 * Publication navigation to the publication that lists it. ReplacedByString joins these names.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Chartplanner.WpfUtils;


namespace Chartplanner.DbModel
{
    public class PublicationReplacedBy
    {
        public long Id { get; set; }

        public long PublicationId { get; set; }

        public string ReplacementPublication { get; set; }
        public virtual Publication Publication { get; set; }

        #region logic
        #endregion

    }
}
