/*
 * Test fixtures for the tree tests, with parallel test runs turned off for the whole assembly.
 * Node is an in-memory IFilterTreeNode that keeps a parent link and a group id. Its Add, Remove
 * and Rename methods raise the matching event after changing state. TextFilter implements
 * ITreeViewFilter as a substring test on a Node's name. Ui shows controls in a real form and pumps
 * messages, and flattens a node collection into its texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonControls.Tests
{
    /// <summary>
    /// A caller's filter node: a name, an optional group id and children, with the change events.
    /// </summary>
    internal class Node : IFilterTreeNode
    {
        /// <summary>
        /// Children exposes this list itself as an ICollection, so adding to it directly raises no
        /// event; only Add and Remove do.
        /// </summary>
        private readonly List<IFilterTreeNode> children = new List<IFilterTreeNode>();
        private readonly string group;

        public Node(string name, string group = null, params Node[] children)
        {
            Name = name;
            // The group id falls back to the name, so new Node("a") has GroupId "a".
            this.group = group ?? name;
            // Constructor children get their Parent set but raise no ChildElementAddedEvent, since
            // no handler can be attached before construction ends.
            foreach (Node child in children)
            {
                child.Parent = this;
                this.children.Add(child);
            }
        }

        public string Name { get; private set; }
        public ICollection<IFilterTreeNode> Children { get { return children; } }
        public IFilterTreeNode Parent { get; private set; }
        public string GroupId { get { return group; } }

        public void ConfigureTreeNode(TreeNode treeNode) { treeNode.Text = Name; }

        public event EventHandler ContentChanged;
        public event EventHandler<FilterTreeNodeChildEventArgs> ChildElementAddedEvent;
        public event EventHandler<FilterTreeNodeChildEventArgs> ChildElementRemovedEvent;

        public void Add(Node child)
        {
            child.Parent = this;
            children.Add(child);
            // Parent and list are updated before the event, so handlers already find the child in
            // Children.
            ChildElementAddedEvent?.Invoke(this, new FilterTreeNodeChildEventArgs(child));
        }

        public void Remove(Node child)
        {
            // The child's Parent link is left as it was, and the event is raised whatever
            // List.Remove returns.
            children.Remove(child);
            ChildElementRemovedEvent?.Invoke(this, new FilterTreeNodeChildEventArgs(child));
        }

        public void Rename(string name)
        {
            // The name changes before ContentChanged, so a handler calling ConfigureTreeNode gets
            // the new text.
            Name = name;
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Passes nodes whose name contains the text.
    /// </summary>
    internal class TextFilter : ITreeViewFilter
    {
        private readonly string text;
        private readonly bool checkChildren;

        public TextFilter(string text, bool checkChildren = true)
        {
            this.text = text;
            this.checkChildren = checkChildren;
        }

        public bool isTrue(IFilterTreeNode filterTreeNode, out bool checkChildrenIfFalse)
        {
            // The out value is set on every call, whether or not the name matches.
            checkChildrenIfFalse = checkChildren;
            // The cast requires a Node, and string.Contains is ordinal and case-sensitive: "Tree"
            // passes for "re" but not for "RE".
            return ((Node)filterTreeNode).Name.Contains(text);
        }
    }

    internal static class Ui
    {
        /// <summary>
        /// Shows the controls in a form, so they have handles and layout.
        /// </summary>
        public static Form Show(params Control[] controls)
        {
            Form form = new Form();
            form.Controls.AddRange(controls);
            form.Show();
            // DoEvents handles the pending messages, so handles, layout and focus events are done
            // before the test asserts.
            Application.DoEvents();
            return form;
        }

        public static string[] Texts(TreeNodeCollection nodes)
        {
            // Only the given level is read; child nodes' texts are not included.
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }
    }
}
