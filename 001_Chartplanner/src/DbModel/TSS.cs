/*
 * Maps a row holding an Id and a Geometry kept as raw bytes, with no logic of its own.
 */
namespace Chartplanner.DbModel
{
///----------------------------------------------------------------------------

#region Using directives

using System.Data.Entity;
using System.Windows;
using System.ComponentModel.DataAnnotations.Schema;
using Chartplanner.WpfUtils;

#endregion

///----------------------------------------------------------------------------

    public class TSS
    {
        public byte[] Geometry { get; set; }

        public long Id { get; set; }
    }

// End of namespace
}
