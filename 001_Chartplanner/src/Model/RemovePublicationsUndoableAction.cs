/*
 * Implements an undoable removal of publications from the working set. Do also deselects them and
 * remembers which were selected, so Undo can restore that selection and add them back.
 */
using System.Collections.Generic;

namespace Chartplanner.Model
{
    public class RemovePublicationsUndoableAction : UndoableAction
    {
        private readonly ICollection<Publication> _publications;

        public RemovePublicationsUndoableAction(ICollection<Publication> publications)
        {
            _publications = publications;
        }

        public override string Description
        {
            get { return "remove publication(s)"; }
        }

        /// <summary>
        /// Holds only the publications that were selected before Do, rebuilt on each Do.
        /// </summary>
        private HashSet<Publication> _removedPublications;

        public override void Do(IMainModel model)
        {
            _removedPublications = new HashSet<Publication>();
            foreach (var publication in _publications)
            {
                model.RemoveFromWorkingSet(publication);
                if (publication.IsSelected)
                {
                    publication.IsSelected = false;
                    _removedPublications.Add(publication);
                }
            }
        }

        public override void Undo(IMainModel model)
        {
            foreach (var publication in _publications)
            {
                // Selection is restored before re-adding; every listed publication is added back,
                // and selected again only if it was selected before Do.
                publication.IsSelected = _removedPublications.Contains(publication);
                model.AddToWorkingSet(publication);
            }
        }
    }
}
