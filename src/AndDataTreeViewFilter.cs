using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    /// <summary>
    /// Passes a node only when every added filter passes it; with no filters every node passes.
    /// </summary>
    internal class AndDataTreeViewFilter : ITreeViewFilter
    {
        private List<ITreeViewFilter> filters;

        public AndDataTreeViewFilter()
        {
            filters = new List<ITreeViewFilter>();
        }

        public void AddFilter(ITreeViewFilter filter)
        {
            filters.Add(filter);
        }

        /// <summary>
        /// When the node fails, its children are checked only if every failing filter asks for
        /// it, since only then can a descendant pass them all.
        /// </summary>
        public bool isTrue(IFilterTreeNode filterTreeNode, out bool checkChildrenIfFalse)
        {
            bool result = true;
            checkChildrenIfFalse = true;

            foreach (ITreeViewFilter filter in filters)
            {
                bool checkChildren;
                if (!filter.isTrue(filterTreeNode, out checkChildren))
                {
                    result = false;
                    checkChildrenIfFalse = checkChildrenIfFalse && checkChildren;
                }
            }

            return result;
        }
    }
}
