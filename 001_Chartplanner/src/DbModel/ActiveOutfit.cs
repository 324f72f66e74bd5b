/*
 * Builds an unmapped outfit that stands for all active outfits together. On first read of
 * Publication it gathers the distinct publications of every active outfit from the database, with
 * their corrections loaded, and caches them until ResetPublications clears the cache.
 */
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.DbModel
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Windows;
    using System.ComponentModel.DataAnnotations.Schema;
    using Chartplanner.WpfUtils;

    using Manager.DatabaseManager;

    [NotMapped]
    public class ActiveOutfit : NtmOutfit
    {
        /// <summary>
        /// Cached merged list; null means not loaded, and the getter fills it on the next read.
        /// </summary>
        private ICollection<Publication> _publication;

        public void ResetPublications()
        {
            _publication = null;
            // Announces the change after clearing, so a reader that re-reads Publication triggers
            // a fresh query.
            RaisePropertyChanged("Publication");
            ResetPublicationProxy();
        }

        public override string Name => "< All active outfits >";

        public override ICollection<Publication> Publication
        {
            get
            {
                if (_publication == null)
                {
                    // Distinct drops a publication shared by two active outfits, and AsNoTracking
                    // keeps the loaded publications out of the context's change tracking.
                    _publication = DatabaseConnectionManager.Entities.NtmOutfit.Where(o => o.IsActive)
                        .SelectMany(o => o.Publication)
                        .Include(p => p.NtmCorrection)
                        .Distinct()
                        .AsNoTracking()
                        .ToList();
                }
                

                return _publication;
            }
        }
    }
}
