using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Model;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// Pseudo-outfit of the publications selected in the main model's working set (the publication
    /// selection); it is not stored in the database and follows the selection at every read.
    /// </summary>
    [NotMapped]
    public class PublicationSelectionOutfit : NtmOutfit
    {
        private readonly IMainModel _mainModel;

        public PublicationSelectionOutfit(IMainModel mainModel)
        {
            _mainModel = mainModel;
        }

        public override string Name => "< Publication selection >";

        public override ICollection<Publication> Publication
        {
            get
            {
                var selectedIds = _mainModel.WorkingSet.Where(p => p.IsSelected).Select(p => p.Id).ToList();
                return DatabaseConnectionManager.Entities.Publication
                    .Where(p => selectedIds.Contains(p.Id))
                    .Include(p => p.NtmCorrection)
                    .AsNoTracking()
                    .ToList();
            }
        }
    }
}
