/*
 * Implements an undoable flip of each publication's selection; the inherited Undo runs Do again,
 * which flips every publication back.
 */
using System.Collections.Generic;

namespace Chartplanner.Model
{
    public class ToggleIsSelectedUndoableAction : UndoableAction
    {
        private readonly ICollection<Publication> _publications;

        public ToggleIsSelectedUndoableAction(ICollection<Publication> publications)
        {
            _publications = publications;
        }

        public override string Description
        {
            get { return "change selection"; }
        }

        public override void Do(IMainModel model)
        {
            if (_publications.Count > 0)
            {
                // Runs the model's working-set handler with null arguments before the flips, and
                // only when there is something to flip.
                model.WorkingSet_CollectionChanged(null, null);
            }

            foreach (var publication in _publications)
            {
                // A publication listed twice is flipped twice, which leaves its selection
                // unchanged.
                publication.IsSelected = !publication.IsSelected;
            }
        }
    }
}
