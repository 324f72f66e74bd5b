namespace Chartplanner.Model
{
    /// <summary>
    /// Represents an action that can be undone.
    /// </summary>
    public abstract class UndoableAction
    {
        /// <summary>
        /// Gets a description for this action. E.g. "cut", "delete", etc.
        /// </summary>
        public abstract string Description
        {
            get;
        }

        /// <summary> Redoes this action. </summary>
        public abstract void Do(IMainModel model);

        /// <summary> Undoes this action. It just calls Do() by default, so in the case of a binary action 
        /// such as Redo/Undo you would need to override this method. </summary>
        public virtual void Undo(IMainModel model)
        {
            Do(model);
        }

        /// <summary>
        /// Returns true when the given action was absorbed into this one, so no new undo entry is
        /// needed.
        /// </summary>
        public virtual bool Merge(UndoableAction action)
        {
            return false;
        }
    }
}
