/*
 * View-model contract for a tree node: expanded flag, nullable checked state, whether the node is
 * checkable, display text and child nodes.
 */
using System.Collections.Generic;

namespace Chartplanner.UserControls.TreeViews
{
    internal interface ITreeViewItemViewModel
    {
        bool IsExpanded { get; set; }
        bool? IsChecked { get; set; }
        bool IsCheckable { get; }
        string Content { get; }
        ICollection<ITreeViewItemViewModel> Children { get; }

    }
}
