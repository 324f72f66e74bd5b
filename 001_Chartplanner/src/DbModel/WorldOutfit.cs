using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Chartplanner.Manager.DatabaseManager;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// Pseudo-outfit of every publication in the catalog (the world set); it is not stored in the
    /// database.
    /// </summary>
    [NotMapped]
    public class WorldOutfit : NtmOutfit
    {
        private ICollection<Publication> _publication;

        public override string Name => "< World >";

        public override ICollection<Publication> Publication
        {
            get
            {
                return _publication ?? (_publication = DatabaseConnectionManager.Entities.Publication
                           .Include(p => p.NtmCorrection)
                           .AsNoTracking()
                           .ToList());
            }
        }
    }
}
