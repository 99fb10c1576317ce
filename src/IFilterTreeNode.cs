/*
 * Describes a tree element that filters can test. It exposes its children and parent, configures a
 * WinForms TreeNode, carries a group id string, and raises events when its content changes or when
 * child elements are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public interface IFilterTreeNode
    {
        ICollection<IFilterTreeNode> Children
        {
            get;
        }

        IFilterTreeNode Parent
        {
            get;
        }

        void ConfigureTreeNode(TreeNode treeNode);

        event EventHandler ContentChanged;

        event EventHandler<FilterTreeNodeChildEventArgs> ChildElementAddedEvent;

        event EventHandler<FilterTreeNodeChildEventArgs> ChildElementRemovedEvent;

        string GroupId
        {
            get;
        }
    }
}
