using System.Collections.Generic;

namespace Chartplanner.Model
{
    public class AddPublicationsUndoableAction : UndoableAction
    {
        private readonly ICollection<Publication> _publications;

        public AddPublicationsUndoableAction(ICollection<Publication> publications)
        {
            _publications = publications;
        }

        public override string Description
        {
            get { return "add selection"; }
        }

        /// <summary>
        /// Marks each publication selected and adds it to the working set only if missing, so
        /// duplicates are not added.
        /// </summary>
        public override void Do(IMainModel model)
        {
            foreach (var publication in _publications)
            {
                publication.IsSelected = true;
                if (!model.WorkingSetContains(publication))
                {
                    model.AddToWorkingSet(publication);
                }
            }
        }

        /// <summary>
        /// Removes every publication, including ones that were already in the working set before
        /// Do, and clears their selection.
        /// </summary>
        public override void Undo(IMainModel model)
        {
            foreach (var publication in _publications)
            {
                model.RemoveFromWorkingSet(publication);
                publication.IsSelected = false;
            }
        }
    }
}
