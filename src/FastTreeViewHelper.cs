using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    /// <summary>
    /// Shows an IFastTreeNode structure in a TreeView and keeps it in step through the entries'
    /// events. The root entry has no TreeNode of its own; its children are the top-level nodes. A
    /// TreeNode's child TreeNodes are built when it is first expanded; until then a placeholder
    /// child shows the expand sign.
    /// </summary>
    public class FastTreeViewHelper
    {
        /// <summary>
        /// TreeNode that knows its entry from its construction on, so a TreeViewNodeSorter can read
        /// the entry while the TreeNode is being inserted.
        /// </summary>
        private class FastTreeNodeTreeNode : TreeNode
        {
            private IFastTreeNode fastTreeNode;

            public FastTreeNodeTreeNode(IFastTreeNode fastTreeNode)
            {
                this.fastTreeNode = fastTreeNode;
            }

            public IFastTreeNode FastTreeNode
            {
                get { return fastTreeNode; }
            }
        }

        private TreeView treeView;
        private IFastTreeNode rootNode;
        private IDictionary<IFastTreeNode, TreeNode> fastTreeNodeToTreeNodeDictionary;

        /// <summary>
        /// Entries whose child TreeNodes exist; the root entry is always one of them.
        /// </summary>
        private ICollection<IFastTreeNode> builtFastTreeNodes;

        public FastTreeViewHelper(TreeView treeView, IFastTreeNode rootNode)
        {
            this.treeView = treeView;
            this.rootNode = rootNode;
            fastTreeNodeToTreeNodeDictionary = new Dictionary<IFastTreeNode, TreeNode>();
            builtFastTreeNodes = new HashSet<IFastTreeNode>();

            treeView.BeforeExpand += treeView_BeforeExpand;
            ConnectWithFastTreeNodeEvents(rootNode);
            BuildChildTreeNodes(rootNode, treeView.Nodes);
        }

        public static IFastTreeNode GetFastTreeNode(TreeNode node)
        {
            FastTreeNodeTreeNode fastTreeNodeTreeNode = node as FastTreeNodeTreeNode;

            if (fastTreeNodeTreeNode != null)
            {
                return fastTreeNodeTreeNode.FastTreeNode;
            }

            return null;
        }

        /// <summary>
        /// Builds the TreeNodes on the way down to the entry; null for the root entry.
        /// </summary>
        public TreeNode GetTreeNodeToFastTreeNode(IFastTreeNode fastTreeNode)
        {
            TreeNode treeNode = null;

            if (fastTreeNode.Parent != null)
            {
                TreeNode parentTreeNode = GetTreeNodeToFastTreeNode(fastTreeNode.Parent);

                if (parentTreeNode != null)
                {
                    BuildChildTreeNodesIfNotBuilt(parentTreeNode);
                }

                fastTreeNodeToTreeNodeDictionary.TryGetValue(fastTreeNode, out treeNode);
            }

            return treeNode;
        }

        /// <summary>
        /// Searches the entries in tree order, starting after the selected one and wrapping round
        /// once, for a text that contains subText, ignoring case; selects and returns the first
        /// TreeNode found, or null.
        /// </summary>
        public TreeNode FindAndSelectNextTreeNode(string subText)
        {
            List<IFastTreeNode> fastTreeNodes = new List<IFastTreeNode>();
            AddDescendantsInTreeOrder(rootNode, fastTreeNodes);
            int start = fastTreeNodes.IndexOf(GetFastTreeNode(treeView.SelectedNode)) + 1;

            for (int i = 0; i < fastTreeNodes.Count; i++)
            {
                IFastTreeNode fastTreeNode = fastTreeNodes[(start + i) % fastTreeNodes.Count];
                TreeNode textTreeNode = new TreeNode();
                fastTreeNode.ConfigureTreeNode(textTreeNode);

                if (textTreeNode.Text.IndexOf(subText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    TreeNode treeNode = GetTreeNodeToFastTreeNode(fastTreeNode);
                    treeNode.EnsureVisible();
                    treeView.SelectedNode = treeNode;
                    return treeNode;
                }
            }

            return null;
        }

        private void AddDescendantsInTreeOrder(IFastTreeNode fastTreeNode, IList<IFastTreeNode> fastTreeNodes)
        {
            foreach (IFastTreeNode child in fastTreeNode.Children)
            {
                fastTreeNodes.Add(child);
                AddDescendantsInTreeOrder(child, fastTreeNodes);
            }
        }

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            BuildChildTreeNodesIfNotBuilt(e.Node);
        }

        private void BuildChildTreeNodesIfNotBuilt(TreeNode treeNode)
        {
            IFastTreeNode fastTreeNode = GetFastTreeNode(treeNode);

            if (fastTreeNode != null && !builtFastTreeNodes.Contains(fastTreeNode))
            {
                // removes the placeholder
                treeNode.Nodes.Clear();
                BuildChildTreeNodes(fastTreeNode, treeNode.Nodes);
            }
        }

        private void BuildChildTreeNodes(IFastTreeNode fastTreeNode, TreeNodeCollection treeNodes)
        {
            builtFastTreeNodes.Add(fastTreeNode);

            foreach (IFastTreeNode child in fastTreeNode.Children)
            {
                treeNodes.Add(CreateTreeNode(child));
            }
        }

        private TreeNode CreateTreeNode(IFastTreeNode fastTreeNode)
        {
            TreeNode treeNode = new FastTreeNodeTreeNode(fastTreeNode);
            fastTreeNode.ConfigureTreeNode(treeNode);
            UpdateExpandSign(fastTreeNode, treeNode.Nodes);
            fastTreeNodeToTreeNodeDictionary.Add(fastTreeNode, treeNode);
            ConnectWithFastTreeNodeEvents(fastTreeNode);
            return treeNode;
        }

        /// <summary>
        /// For an entry whose child TreeNodes are not built: a placeholder child while the entry
        /// has children, none otherwise.
        /// </summary>
        private static void UpdateExpandSign(IFastTreeNode fastTreeNode, TreeNodeCollection treeNodes)
        {
            if (fastTreeNode.Children.Count == 0)
            {
                treeNodes.Clear();
            }
            else if (treeNodes.Count == 0)
            {
                treeNodes.Add(new TreeNode());
            }
        }

        /// <summary>
        /// The collection that holds the entry's child TreeNodes; null when the entry has no
        /// TreeNode.
        /// </summary>
        private TreeNodeCollection GetChildTreeNodes(IFastTreeNode fastTreeNode)
        {
            TreeNode treeNode;

            if (fastTreeNode == rootNode)
            {
                return treeView.Nodes;
            }
            else if (fastTreeNodeToTreeNodeDictionary.TryGetValue(fastTreeNode, out treeNode))
            {
                return treeNode.Nodes;
            }

            return null;
        }

        /// <summary>
        /// Forgets the TreeNode and all TreeNodes below it, so their entries, which are disposed
        /// after removal, are not listened to any more.
        /// </summary>
        private void DisconnectTreeNode(TreeNode treeNode)
        {
            IFastTreeNode fastTreeNode = GetFastTreeNode(treeNode);

            if (fastTreeNode != null)
            {
                DisconnectFromFastTreeNodeEvents(fastTreeNode);
                fastTreeNodeToTreeNodeDictionary.Remove(fastTreeNode);
                builtFastTreeNodes.Remove(fastTreeNode);

                foreach (TreeNode child in treeNode.Nodes)
                {
                    DisconnectTreeNode(child);
                }
            }
        }

        #region Event handler

        private void fastTreeNode_ChildAdded(object sender, ChildChangedEventArgs e)
        {
            IFastTreeNode fastTreeNode = (IFastTreeNode)sender;
            TreeNodeCollection treeNodes = GetChildTreeNodes(fastTreeNode);

            if (treeNodes != null)
            {
                if (builtFastTreeNodes.Contains(fastTreeNode))
                {
                    treeNodes.Add(CreateTreeNode(e.Child));
                }
                else
                {
                    UpdateExpandSign(fastTreeNode, treeNodes);
                }
            }
        }

        private void fastTreeNode_ChildRemoved(object sender, ChildChangedEventArgs e)
        {
            IFastTreeNode fastTreeNode = (IFastTreeNode)sender;
            TreeNode childTreeNode;

            if (fastTreeNodeToTreeNodeDictionary.TryGetValue(e.Child, out childTreeNode))
            {
                DisconnectTreeNode(childTreeNode);
                childTreeNode.Remove();
            }

            TreeNodeCollection treeNodes = GetChildTreeNodes(fastTreeNode);

            if (treeNodes != null && !builtFastTreeNodes.Contains(fastTreeNode))
            {
                UpdateExpandSign(fastTreeNode, treeNodes);
            }
        }

        private void fastTreeNode_ContentChanged(object sender, EventArgs e)
        {
            IFastTreeNode fastTreeNode = (IFastTreeNode)sender;
            TreeNode treeNode;

            if (fastTreeNodeToTreeNodeDictionary.TryGetValue(fastTreeNode, out treeNode))
            {
                fastTreeNode.ConfigureTreeNode(treeNode);
            }
        }
        #endregion

        private void ConnectWithFastTreeNodeEvents(IFastTreeNode fastTreeNode)
        {
            fastTreeNode.ChildAdded += fastTreeNode_ChildAdded;
            fastTreeNode.ChildRemoved += fastTreeNode_ChildRemoved;
            fastTreeNode.ContentChanged += fastTreeNode_ContentChanged;
        }

        private void DisconnectFromFastTreeNodeEvents(IFastTreeNode fastTreeNode)
        {
            fastTreeNode.ChildAdded -= fastTreeNode_ChildAdded;
            fastTreeNode.ChildRemoved -= fastTreeNode_ChildRemoved;
            fastTreeNode.ContentChanged -= fastTreeNode_ContentChanged;
        }
    }
}
