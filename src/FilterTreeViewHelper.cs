/*
 * Connects a WinForms TreeView to the filtered display tree. The constructor builds the data
 * structure and hands its display root to FastTreeViewHelper, which keeps the TreeView in step
 * with it. Filter and root calls pass straight through to the data structure. The static helpers
 * map TreeView nodes back to the source nodes they show.
 */
using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public class FilterTreeViewHelper : IFilterManager
    {
        private FastTreeNodeDataStructure treeNodeDataStructure;
        private FastTreeViewHelper helper;
        private System.Windows.Forms.TreeView treeView;

        public FilterTreeViewHelper(System.Windows.Forms.TreeView treeView)
        {
            this.treeView = treeView;
            treeNodeDataStructure = new FastTreeNodeDataStructure();
            helper = new FastTreeViewHelper(treeView, treeNodeDataStructure.RootNode);
        }

        public static IList<IFilterTreeNode> GetElementHandlers(System.Windows.Forms.TreeNode node)
        {
            // A TreeNode without a FilterFastTreeNode behind it yields an empty list, not null.
            FilterFastTreeNode fastTreeNode = FastTreeViewHelper.GetFastTreeNode(node) as FilterFastTreeNode;

            if (fastTreeNode != null)
            {
                return fastTreeNode.FilterTreeNodes;
            }

            return new List<IFilterTreeNode>();
        }

        public static ICollection<IFilterTreeNode> GetElementHandlers(ICollection<System.Windows.Forms.TreeNode> nodes)
        {
            // The dictionary serves as a set, so a source node shown under several of the given
            // tree nodes is returned once. The order of Values follows the dictionary, not the
            // input order.
            IDictionary<IFilterTreeNode, IFilterTreeNode> filterTreeNodes = 
                new Dictionary<IFilterTreeNode, IFilterTreeNode>(nodes.Count * 2);

            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                foreach (IFilterTreeNode filterNode in GetElementHandlers(node))
                {
                    if (!filterTreeNodes.ContainsKey(filterNode))
                    {
                        filterTreeNodes.Add(filterNode, filterNode);
                    }
                }
            }

            return filterTreeNodes.Values;
        }

        public System.Windows.Forms.TreeNode GetTreeNode(IFilterTreeNode filterTreeNode)
        {
            // This is null when no root is set or the source node is not currently displayed.
            IFastTreeNode treeNodeData =
                treeNodeDataStructure.GetFastTreeNodeToFilterTreeNode(filterTreeNode);

            if (treeNodeData != null)
            {
                return helper.GetTreeNodeToFastTreeNode(treeNodeData);
            }
            else
            {
                return null;
            }
        }

        #region Interface Member

        public IFilterTreeNode RootElementHandler
        {
            get
            {
                return treeNodeDataStructure.RootFilterTreeNode;
            }
            set { treeNodeDataStructure.RootFilterTreeNode = value; }
        }

        public void AddFilter(ITreeViewFilter f)
        {
            treeNodeDataStructure.AddFilter(f);
        }

        public void RemoveFilter(ITreeViewFilter f)
        {
            treeNodeDataStructure.RemoveFilter(f);
        }

        public void RemoveAllFilter()
        {
            treeNodeDataStructure.RemoveAllFilter();
        }

        public ICollection<ITreeViewFilter> Filters
        {
            get { return treeNodeDataStructure.Filters; }
        }

        public void RunFilters()
        {
            // The wait cursor stays on while the whole display tree is resynchronized.
            this.treeView.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            treeNodeDataStructure.RunFilters();

            // treeView doesn't do an update otherwise
            if (this.treeView.Nodes.Count == 0)
            {
                this.treeView.Nodes.Add(new System.Windows.Forms.TreeNode());
                this.treeView.Nodes.Clear();
            }

            this.treeView.Cursor = System.Windows.Forms.Cursors.Default;
        }

        public bool FindNext(string subText)
        {
            // This is true when the helper returned a matching node.
            return (helper.FindAndSelectNextTreeNode(subText) != null);
        }
        #endregion
    }
}
