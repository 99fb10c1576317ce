/*
 * Describes a tree element for display: it exposes its children and parent, configures a WinForms
 * TreeNode, and raises events when children are added or removed or its content changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public interface IFastTreeNode
    {
        IList<IFastTreeNode> Children
        {
            get;
        }

        IFastTreeNode Parent
        {
            get;
        }

        void ConfigureTreeNode(TreeNode treeNode);

        event EventHandler<ChildChangedEventArgs> ChildAdded;
        event EventHandler<ChildChangedEventArgs> ChildRemoved;
        event EventHandler ContentChanged;
    }
}
