/*
 * Keeps one root display node, the list of registered filters and the single source tree root that
 * feeds the display root, and maps source nodes to the display nodes that show them. Setting
 * RootFilterTreeNode hands the source root to the display root, which builds its children from it.
 * RunFilters combines the registered filters into one object and pushes it into the display root,
 * which then resynchronizes the whole display tree. Adding or removing a filter changes nothing on
 * screen until the next RunFilters call. Lookups walk up the source tree to the nearest ancestor
 * that passes the current filter, because descendants of filtered-out nodes are shown under that
 * ancestor's display node.
 */
using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    internal class FastTreeNodeDataStructure
    {
        private FilterFastTreeNode fastRootNode;
        private List<ITreeViewFilter> filters;

        private IFilterTreeNode filterRootNode;

        /// <summary>
        /// A new combined filter is built on each call, adding the filters in list order. Even with
        /// an empty list it returns a non-null object, so after RunFilters the display nodes no
        /// longer take their no-filter path.
        /// </summary>
        private AndDataTreeViewFilter CreateAndDataTreeViewFilter()
        {
            AndDataTreeViewFilter filter = new AndDataTreeViewFilter();
            foreach (ITreeViewFilter currentFilter in filters)
            {
                filter.AddFilter(currentFilter);
            }

            return filter;
        }
                                 
        private void RegisterFilterRootNode(IFilterTreeNode rootNode)
        {
            if (rootNode != null)
            {
                filterRootNode = rootNode;
                fastRootNode.AddFilterTreeNode(rootNode);
            }
        }

        /// <summary>
        /// RemoveAllFilterTreeNodes also tears down the display children built from the old root
        /// before the field is cleared.
        /// </summary>
        private void UnregisterFilterRootNode()
        {
            if (filterRootNode != null)
            {
                fastRootNode.RemoveAllFilterTreeNodes();
                filterRootNode = null;
            }
        }

        public FastTreeNodeDataStructure()
        {
            filterRootNode = null;
            fastRootNode = new FilterFastTreeNode();
            filters = new List<ITreeViewFilter>();
        }

        public void AddFilter(ITreeViewFilter f)
        {
            filters.Add(f);
        }

        public void RemoveFilter(ITreeViewFilter f)
        {
            filters.Remove(f);
        }

        public void RemoveAllFilter()
        {
            filters.Clear();
        }

        public ICollection<ITreeViewFilter> Filters
        {
            // This is a read-only view over the live list, so later AddFilter and RemoveFilter
            // calls show through it.
            get { return filters.AsReadOnly(); }
        }

        public void RunFilters()
        {
            fastRootNode.Filter = CreateAndDataTreeViewFilter();
        }

        public IFastTreeNode RootNode
        {
            get { return fastRootNode; }
        }

        public IFilterTreeNode RootFilterTreeNode
        {
            get { return filterRootNode; }
            set
            {
                // Assigning the current root again does nothing, so its display subtree is not
                // rebuilt. Unregistering first keeps the display root holding at most one source
                // root.
                if (filterRootNode != value)
                {
                    UnregisterFilterRootNode();
                    RegisterFilterRootNode(value);
                }
            }
        }

        /// <summary>
        /// Returns null when no root is set or the node is not currently shown. Example: for root
        /// R, a filtered-out A under R whose children must be checked, and a passing B under A, the
        /// nearest passing ancestor of B is R, whose display node is the display root, so B is
        /// searched among the display root's children.
        /// </summary>
        public IFastTreeNode GetFastTreeNodeToFilterTreeNode(IFilterTreeNode filterTreeNode)
        {
            if (filterRootNode == null)
            {
                return null;
            }

            if (fastRootNode.FilterTreeNodes.Contains(filterTreeNode))
            {
                return fastRootNode;
            }
            else
            {
                IFilterTreeNode nearestNonFilteredParent = GetNearestNonFilteredParent(filterTreeNode);

                IFastTreeNode parentOfParent = null;

                if (nearestNonFilteredParent == null)
                {
                    parentOfParent = fastRootNode;
                }
                else
                {
                    parentOfParent = GetFastTreeNodeToFilterTreeNode(nearestNonFilteredParent);
                }

                if (parentOfParent != null)
                {
                    // This cast holds because display children are created as FilterFastTreeNode
                    // instances.
                    foreach (FilterFastTreeNode currentNode in parentOfParent.Children)
                    {
                        if (currentNode.FilterTreeNodes.Contains(filterTreeNode))
                        {
                            return currentNode;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Only the pass or fail result of the filter is used here. A null result means the top of
        /// the source tree was reached, and the caller maps that to the display root.
        /// </summary>
        private IFilterTreeNode GetNearestNonFilteredParent(IFilterTreeNode filterTreeNode)
        {
            //  check if filterRootNode is null to avoid unnecessary actions
            if (filterRootNode == null)
            {
                return null;
            }

            //  get the current filter
            ITreeViewFilter currentFilter = fastRootNode.Filter;

            //  value that indicates if the child elements of the parent must be checked
            bool mustChildrenBeChecked;

            //  checks if there is no parent element or the parent element isn't filtered
            if (filterTreeNode.Parent == null || currentFilter == null 
                || currentFilter.isTrue(filterTreeNode.Parent, out mustChildrenBeChecked))
            {
                //  return the parent element
                return filterTreeNode.Parent;
            }
            //  the parent element is filtered otherwise
            else
            {
                /*  
                    search the nearest non filtered element by calling this function for the
                    parent element again
                */
                return GetNearestNonFilteredParent(filterTreeNode.Parent);
            }
        }
    }
}
