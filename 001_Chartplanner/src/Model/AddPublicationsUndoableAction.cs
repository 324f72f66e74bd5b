/*
 * Implements an undoable action that selects a set of publications and adds any missing ones to
 * the working set. Do records each publication's earlier selection, and which publications it
 * added.
 */
using System.Collections.Generic;

namespace Chartplanner.Model
{
    public class AddPublicationsUndoableAction : UndoableAction
    {
        private readonly ICollection<Publication> _publications;
        private readonly List<Publication> _added = new List<Publication>();
        private readonly List<KeyValuePair<Publication, bool>> _priorSelection = new List<KeyValuePair<Publication, bool>>();

        public AddPublicationsUndoableAction(ICollection<Publication> publications)
        {
            _publications = publications;
        }

        public override string Description
        {
            get { return "add selection"; }
        }

        public override void Do(IMainModel model)
        {
            // Cleared on each Do, so a redo records fresh state.
            _added.Clear();
            _priorSelection.Clear();
            foreach (var publication in _publications)
            {
                _priorSelection.Add(new KeyValuePair<Publication, bool>(publication, publication.IsSelected));
                publication.IsSelected = true;
                if (!model.WorkingSetContains(publication))
                {
                    model.AddToWorkingSet(publication);
                    _added.Add(publication);
                }
            }
        }

        /// <summary>
        /// Removes only the publications that Do added to the working set, and restores each
        /// publication's earlier selection.
        /// </summary>
        public override void Undo(IMainModel model)
        {
            // Walks the records backwards, so a publication listed twice ends with the value
            // recorded first, its state before Do; for example, the records (false, true) end at
            // false.
            for (var i = _priorSelection.Count - 1; i >= 0; i--)
            {
                var publication = _priorSelection[i].Key;
                // Remove succeeds only once per added publication, so a duplicate is taken out of
                // the working set just once.
                if (_added.Remove(publication))
                {
                    model.RemoveFromWorkingSet(publication);
                }
                publication.IsSelected = _priorSelection[i].Value;
            }
        }
    }
}
