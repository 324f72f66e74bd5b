/*
 * Implements an undoable action that attaches imported permits to their publications, replacing
 * any permit already attached. When some permits expire within a month and asking is allowed, it
 * asks the user whether those permits should be selected for renewal. Do records which permits
 * were replaced, which publications were added to the working set and which had their selection
 * changed, and Undo reverses exactly those records.
 */
using System;
using System.Collections.Generic;
using Chartplanner.Manager;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Model
{
    public class AddPermitsUndoableAction : UndoableAction
    {
        private readonly ICollection<Permit> _permits;
        private readonly bool _askToAddExpiredPermits;

        /// <summary>
        /// Permits displaced in Do, restored in Undo.
        /// </summary>
        private HashSet<Permit> _removedPermits;
        /// <summary>
        /// Publications that Do added to the working set, and only those, are removed in Undo.
        /// </summary>
        private HashSet<Publication> _addedPublications;
        private HashSet<Publication> _changedPublications;

        public AddPermitsUndoableAction(ICollection<Permit> permits, bool askToAddExpiredPermits)
        {
            _permits = permits;
            _askToAddExpiredPermits = askToAddExpiredPermits;
        }

        public override string Description
        {
            get { return "add permits"; }
        }

        public override void Do(IMainModel model)
        {
            // The records are rebuilt on every Do, so a redo does not carry over entries from an
            // earlier run.
            _removedPermits = new HashSet<Permit>();
            _addedPublications = new HashSet<Publication>();
            _changedPublications = new HashSet<Publication>();

            // Permits expiring before this limit count as expired; for example, one expiring in
            // three weeks counts, while one expiring in five weeks does not.
            var newRequestLimitDateTime = DateTime.Today.AddMonths(1);

            var containsExpiredPermits = false;
            var addExpiredPermits = false;

            // An empty collection skips the question and leaves the loop below with nothing to do.
            if (_permits.Count > 0)
            {
                foreach (var permit in _permits)
                {
                    if (permit.ExpireDate < newRequestLimitDateTime)
                    {
                        containsExpiredPermits = true;
                        break;
                    }
                }

                // The user is asked at most once, and only when asking is allowed; any answer
                // other than Yes leaves selections unchanged.
                if (containsExpiredPermits && _askToAddExpiredPermits)
                {
                    var userQuestion = new UserInteractionFactory().AskUser;
                    var answer = userQuestion.Question("Expired permits", "The permit file contains permits that are expired or will expire soon." + "\r\nDo you want Chartplanner to select the expired permits to be ordered for renewal?", false, false);
                    if (answer == DialogResultEnum.Yes)
                    {
                        addExpiredPermits = true;
                    }
                }
            }

            foreach (var permit in _permits)
            {
                var publication = permit.Publication;
                // The previous permit is removed from the model and recorded, so Undo can put it
                // back.
                if (publication.Permit != null)
                {
                    model.Permits.Remove(publication.Permit);
                    _removedPermits.Add(publication.Permit);
                }
                model.Permits.Add(permit);
                publication.Permit = permit;

                if (!model.WorkingSetContains(publication))
                {
                    model.AddToWorkingSet(publication);
                    _addedPublications.Add(publication);
                }

                if (addExpiredPermits)
                {
                    // Selection is set to expired-or-not, so non-expiring permits are deselected
                    // too; only publications whose value actually changes are recorded.
                    var shouldBeSelected = permit.ExpireDate < newRequestLimitDateTime;
                    if (publication.IsSelected != shouldBeSelected)
                    {
                        publication.IsSelected = shouldBeSelected;
                        _changedPublications.Add(publication);
                    }
                }
            }
        }

        public override void Undo(IMainModel model)
        {
            foreach (var publication in _addedPublications)
            {
                model.RemoveFromWorkingSet(publication);
            }

            foreach (var publication in _changedPublications)
            {
                // Flipping restores the earlier value, because only publications whose selection
                // was changed were recorded.
                publication.IsSelected = !publication.IsSelected;
            }

            // New permits are detached before the old ones are restored; the reverse order would
            // let the null assignment overwrite a restored permit.
            foreach (var permit in _permits)
            {
                model.Permits.Remove(permit);
                permit.Publication.Permit = null;
            }
            foreach (var permit in _removedPermits)
            {
                model.Permits.Add(permit);
                permit.Publication.Permit = permit;
            }
        }
    }
}
