/*
 * View model holding the items of a tree view; replacing Items with a different collection raises
 * change notifications for both Items and HasItems.
 */
using Chartplanner.WpfUtils;
using System.Collections.Generic;

namespace Chartplanner.UserControls.TreeViews
{
    class TreeViewViewModel : ObservableBase
    {
        private ICollection<ITreeViewItemViewModel> _items = new List<ITreeViewItemViewModel>();

        /// <summary>
        /// Computed on each read; adding to or removing from the existing collection raises no
        /// notification from this class.
        /// </summary>
        public bool HasItems => Items.Count > 0;

        public ICollection<ITreeViewItemViewModel> Items
        {
            get { return _items; }
            set
            {
                if (_items == value)
                {
                    return;
                }
                _items = value;
                RaisePropertyChanged(nameof(Items));
                RaisePropertyChanged(nameof(HasItems));
            }
        }
    }
}
