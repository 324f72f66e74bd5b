using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using Chartplanner.Storage.Locations;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// A file that goes with a correction: a tracing, block, note or depth table.
    /// </summary>
    public class NtmCorrectionGraphic
    {
        public long Id { get; set; }

        public long NtmCorrectionId { get; set; }

        /// <summary>
        /// "tracing", "block", "note" or "depth-table", as the catalog gives it.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The file's path inside the NtM folder.
        /// </summary>
        public string Url { get; set; }

        public virtual NtmCorrection NtmCorrection { get; set; }

        #region logic

        [NotMapped]
        public GraphicType GraphicType
        {
            get
            {
                // Matched as Publication.HasTracingFiles and the like match them.
                var type = (Type ?? string.Empty).ToLower();
                if (type == "tracing")
                    return GraphicType.Tracing;
                if (type.Contains("block"))
                    return GraphicType.Block;
                if (type.Contains("note"))
                    return GraphicType.Note;
                if (type.Contains("depth-table"))
                    return GraphicType.DepthTable;
                return GraphicType.Unknown;
            }
        }

        [NotMapped]
        public string FullUrl => Path.Combine(NtmLocations.FullNtmFolderPath, Url ?? string.Empty);

        /// <summary>
        /// True when the file is there to open.
        /// </summary>
        [NotMapped]
        public bool CanNavigate => !string.IsNullOrEmpty(Url) && File.Exists(FullUrl);

        #endregion
    }
}
