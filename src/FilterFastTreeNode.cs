/*
 * Acts as one display node that stands for one or more source nodes sharing a group id, and builds
 * and maintains its display children from their children. A source child that passes the filter
 * goes into the display child for its GroupId, which is created on first use. A failing child
 * whose filter result asks for its children to be checked is kept in a hidden list, and its own
 * children are lifted up to this level. Subscriptions to the source nodes' child-added,
 * child-removed and content events keep this level current. Setting Filter resynchronizes this
 * level and then hands the filter down to the display children. ChildAdded, ChildRemoved and
 * ContentChanged report these changes to listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    /// <summary>
    /// The debugger reads the text and child count through the explicit interface members, which
    /// are not reachable on the class type itself.
    /// </summary>
    [DebuggerDisplay("IFastTreeNode: {(this as torneTec.FlexRayMM.GUI.CommonControls.IFastTreeNode).Text}, Children: {(this as torneTec.FlexRayMM.GUI.CommonControls.IFastTreeNode).Children.Count}")]
    internal class FilterFastTreeNode : IFastTreeNode, IDisposable
    {
        /// <summary>
        /// These are the source nodes this display node stands for. The first of them configures
        /// the WinForms node.
        /// </summary>
        private IList<IFilterTreeNode> parentFilterTreeNodes;

        /// <summary>
        /// Holds one display child per distinct GroupId among the passing source children.
        /// </summary>
        private IList<IFastTreeNode> childTreeNodes;

        private FilterTreeNodeGroupList childFilterTreeNodeGroupList;

        /// <summary>
        /// Holds source children that failed the filter but whose children must still be checked.
        /// This node listens to their child events so that the lifted descendants stay current.
        /// </summary>
        private IList<IFilterTreeNode> filteredFilterTreeNodes;

        private ITreeViewFilter filter;

        private IFastTreeNode parent;

        public FilterFastTreeNode()
        {
            parentFilterTreeNodes = new List<IFilterTreeNode>();
            childTreeNodes = new List<IFastTreeNode>();
            childFilterTreeNodeGroupList = new FilterTreeNodeGroupList();
            filteredFilterTreeNodes = new List<IFilterTreeNode>();
            filter = null;
            parent = null;
        }
        #region public functions

        public void AddFilterTreeNode(IFilterTreeNode filterNode)
        {
            // Adding a source node that is already held does nothing, so its events are never
            // subscribed twice.
            if (!parentFilterTreeNodes.Contains(filterNode))
            {
                parentFilterTreeNodes.Add(filterNode);
                ConnectWithAllFilterTreeNodeEvents(filterNode);
                SynchronizeChildrenOfFilterTreeNode(filterNode);
                OnContentChanged();
            }
        }

        public void RemoveFilterTreeNode(IFilterTreeNode filterTreeNode)
        {
            // Removal also tears down the display children and hidden entries built from the
            // node's children. ContentChanged is raised even if the node was not held.
            RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(filterTreeNode, parentFilterTreeNodes);
            OnContentChanged();
        }

        public void RemoveAllFilterTreeNodes()
        {
            RemoveAllFilterTreeNodesWithoutUpdateTextAndImageKey();
            OnContentChanged();
        }

        private void RemoveAllFilterTreeNodesWithoutUpdateTextAndImageKey()
        {
            // Index 0 is taken each time because every removal shrinks the list. No ContentChanged
            // is raised here, and Dispose relies on that.
            while (parentFilterTreeNodes.Count > 0)
            {
                this.RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(
                    parentFilterTreeNodes[0], parentFilterTreeNodes);
            }
        }
        #endregion

        #region Interface Members

        public IList<IFilterTreeNode> FilterTreeNodes
        {
            get { return (parentFilterTreeNodes as List<IFilterTreeNode>).AsReadOnly(); }
        }
        #endregion

        #region internal interface members

        internal ITreeViewFilter Filter
        {
            get { return filter; }
            set
            {
                // The field is set first because synchronization and the creation of new children
                // both read it.
                filter = value;

                foreach (IFilterTreeNode filterNode in parentFilterTreeNodes)
                {
                    SynchronizeChildrenOfFilterTreeNode(filterNode);
                }

                // Children are resynchronized before the filter is pushed down, so display
                // children dropped by the new filter are disposed instead of being refiltered.
                foreach (FilterFastTreeNode childNode in childTreeNodes)
                {
                    childNode.Filter = filter;
                }
            }
        }
        #endregion

        #region event handler

        private event EventHandler<ChildChangedEventArgs> _ChildAdded;

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add { _ChildAdded += value; } remove { _ChildAdded -= value; }
        }

        private event EventHandler<ChildChangedEventArgs> _ChildRemoved;

        public event EventHandler<ChildChangedEventArgs> ChildRemoved
        {
            add { _ChildRemoved += value; } remove { _ChildRemoved -= value; }
        }

        private event EventHandler _ContentChanged;

        public event EventHandler ContentChanged
        {
            add { _ContentChanged += value; } remove { _ContentChanged -= value; }
        }
        #endregion

        #region IFastTreeNode Members

        IList<IFastTreeNode> IFastTreeNode.Children
        {
            get { return (childTreeNodes as List<IFastTreeNode>).AsReadOnly(); }
        }
        #endregion

        #region IFastTreeNode Members

        IFastTreeNode IFastTreeNode.Parent
        {
            get { return parent; }
        }
        #endregion

        #region IFastTreeNode Members


        void IFastTreeNode.ConfigureTreeNode(TreeNode treeNode)
        {
            // The WinForms node is configured from the first source node only. A node with no
            // source nodes leaves it unchanged.
            if (this.parentFilterTreeNodes.Count > 0)
            {
                parentFilterTreeNodes[0].ConfigureTreeNode(treeNode);
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Unsubscribes from the source nodes and disposes the display children built from them
            // without raising ContentChanged. The node must not be used afterwards, because its
            // lists are null.
            RemoveAllFilterTreeNodesWithoutUpdateTextAndImageKey();
            parentFilterTreeNodes = null;
            childTreeNodes = null;
            childFilterTreeNodeGroupList = null;
            filteredFilterTreeNodes = null;
            parent = null;
        }
        #endregion

        #region private functions

        #region Event handler
        private void elementHandler_ContentChanged(object sender, EventArgs e)
        {
            OnContentChanged();
        }

        private void elementHandler_ChildElementRemovedEvent(object sender, FilterTreeNodeChildEventArgs e)
        {
            this.RemoveChildElementHandler(e.Child);
        }

        private void elementHandler_ChildElementAddedEvent(object sender, FilterTreeNodeChildEventArgs e)
        {
            SynchronizeChild(e.Child);
        }
        #endregion

        /// <summary>
        /// Events are subscribed only once per node, but its children are resynchronized on every
        /// call so that a changed filter reaches the lifted descendants.
        /// </summary>
        private void AddFilteredElementHandlerIfNotIncludedAndSynchronizeChildren(IFilterTreeNode elementHandler)
        {
            if (!filteredFilterTreeNodes.Contains(elementHandler))
            {
                filteredFilterTreeNodes.Add(elementHandler);
                ConnectWithFilterTreeNodeChildEvents(elementHandler);
            }

            SynchronizeChildrenOfFilterTreeNode(elementHandler);
        }

        /// <summary>
        /// Serves both the source list and the hidden list. After the events are disconnected and
        /// the node is removed, each of its children is removed from this level, which recurses
        /// through hidden descendants. Example: removing hidden A whose displayed child B sits in
        /// group g removes B from g's display node.
        /// </summary>
        private void RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(IFilterTreeNode filterNode, IList<IFilterTreeNode> filterNodes)
        {
            if (filterNodes.Contains(filterNode))
            {
                DisconnectFromAllFilterTreeNodeEvents(filterNode);
                filterNodes.Remove(filterNode);

                foreach (IFilterTreeNode elementHandler in filterNode.Children)
                {
                    RemoveChildElementHandler(elementHandler);
                }
            }
        }

        private bool RemoveChildElementHandlerFromTree(IFilterTreeNode Element)
        {
            FilterFastTreeNode childTreeNode = childFilterTreeNodeGroupList.GetTreeNodeToElementHandlerGroup(Element);
            if (childTreeNode != null && childTreeNode.FilterTreeNodes.Contains(Element))
            {
                // Example: a display child holds A and B for GroupId g. Removing A leaves the
                // child with B. Removing B afterwards detaches and disposes the child and frees g
                // for a new one.
                if (childTreeNode.FilterTreeNodes.Count == 1)
                {
                    RemoveTreeNodeFromChildList(childTreeNode);
                    childFilterTreeNodeGroupList.DisconnectElementHandlerGroupFromTreeNode(Element);
                    childTreeNode.Dispose();
                }
                else
                {
                    childTreeNode.RemoveFilterTreeNode(Element);
                }

                return true;
            }

            return false;
        }

        private void SynchronizeChild(IFilterTreeNode childElementHandler)
        {
            // A passing child is first dropped from the hidden list, which removes any of its
            // children lifted to this level. Only then is it placed in its group, so those
            // children appear only under its own display node.
            if (IsFilterTreeNodeValidToFilter(childElementHandler))
            {
                RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(childElementHandler, filteredFilterTreeNodes);
                InsertElementHandlerIntoTreeIfNotIncluded(childElementHandler);
            }
            else
            {
                // A failing child leaves its group first. It is then either hidden with its
                // children lifted, or dropped together with any descendants lifted earlier.
                RemoveChildElementHandlerFromTree(childElementHandler);

                if (MustChildrenBeChecked(childElementHandler))
                {
                    AddFilteredElementHandlerIfNotIncludedAndSynchronizeChildren(childElementHandler);
                }
                else
                {
                    RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(childElementHandler, filteredFilterTreeNodes);
                }
            }
        }

        /// <summary>
        /// Without a filter every child passes, so none is hidden. With a filter, both a failing
        /// result and a set flag are needed to hide the child.
        /// </summary>
        private bool MustChildrenBeChecked(IFilterTreeNode elementHandler)
        {
            if (filter != null)
            {
                bool mustChildrenBeChecked;
                bool returnValue = filter.isTrue(elementHandler, out mustChildrenBeChecked);
                return (!returnValue && mustChildrenBeChecked);
            }

            return false;
        }

        private void RemoveChildElementHandler(IFilterTreeNode Element)
        {
            if (!RemoveChildElementHandlerFromTree(Element))
            {
                RemoveFilterTreeNodeWithoutUpdateTextAndImageKey(Element, filteredFilterTreeNodes);
            }
        }

        private bool IsFilterTreeNodeValidToFilter(IFilterTreeNode filterNode)
        {
            bool mustChildrenBeChecked;
            // A null filter lets every source node pass. The out flag is not needed here.
            return filter == null || filter.isTrue(filterNode, out mustChildrenBeChecked);
        }

        private void InsertElementHandlerIntoTreeIfNotIncluded(IFilterTreeNode filterNode)
        {
            FilterFastTreeNode treeNode = childFilterTreeNodeGroupList.GetTreeNodeToElementHandlerGroup(filterNode);

            if (treeNode != null)
            {
                if (!treeNode.FilterTreeNodes.Contains(filterNode))
                {
                    treeNode.AddFilterTreeNode(filterNode);
                }
            }
            else
            {
                // The new node receives its source node while its own filter is still null, so all
                // of that source node's children are inserted first. Assigning Filter afterwards
                // resynchronizes it and removes the children that fail. ChildAdded is raised
                // before that filter is applied.
                treeNode = new FilterFastTreeNode();
                treeNode.AddFilterTreeNode(filterNode);
                childFilterTreeNodeGroupList.ConnectElementHandlerGroupWithTreeNode(filterNode, treeNode);
                InsertTreeNodeIntoChildList(treeNode);
                treeNode.Filter = filter;
            }
        }

        private void InsertTreeNodeIntoChildList(FilterFastTreeNode childNode)
        {
            childTreeNodes.Add(childNode);
            // Setting parent makes the child's IFastTreeNode.Parent point back to this node.
            childNode.parent = this;
            OnChildAdded(childNode);
        }

        private void RemoveTreeNodeFromChildList(FilterFastTreeNode childNode)
        {
            childTreeNodes.Remove(childNode);
            OnChildRemoved(childNode);
        }
        #endregion

        #region Da elementHandler registrieren sichere Funktion

        protected void OnChildAdded(IFastTreeNode childNode)
        {
            // The event is raised only when a handler is attached.
            if (_ChildAdded != null)
            {
                _ChildAdded(this, new ChildChangedEventArgs(childNode));
            }
        }

        protected void OnChildRemoved(IFastTreeNode childNode)
        {
            if (_ChildRemoved != null)
            {
                this._ChildRemoved(this, new ChildChangedEventArgs(childNode));
            }
        }

        protected void OnContentChanged()
        {
            if (_ContentChanged != null)
            {
                this._ContentChanged(this, new EventArgs());
            }
        }
        #endregion

        #region Event connectors from interface IFilterTreeNode

        private void ConnectWithAllFilterTreeNodeEvents(IFilterTreeNode filterTreeNode)
        {
            // Only source nodes held by this display node get a ContentChanged subscription.
            // Hidden nodes get child events only, so their content changes are not reported.
            ConnectWithFilterTreeNodeChildEvents(filterTreeNode);
            filterTreeNode.ContentChanged += elementHandler_ContentChanged;
        }

        private void DisconnectFromAllFilterTreeNodeEvents(IFilterTreeNode filterTreeNode)
        {
            // All three handlers are detached here, whether the node came from the source list or
            // from the hidden list.
            filterTreeNode.ChildElementAddedEvent -= elementHandler_ChildElementAddedEvent;
            filterTreeNode.ChildElementRemovedEvent -= elementHandler_ChildElementRemovedEvent;
            filterTreeNode.ContentChanged -= elementHandler_ContentChanged;
        }

        private void ConnectWithFilterTreeNodeChildEvents(IFilterTreeNode filterTreeNode)
        {
            filterTreeNode.ChildElementAddedEvent += elementHandler_ChildElementAddedEvent;
            filterTreeNode.ChildElementRemovedEvent += elementHandler_ChildElementRemovedEvent;
        }

        private void SynchronizeChildrenOfFilterTreeNode(IFilterTreeNode filterTreeNode)
        {
            foreach (IFilterTreeNode elementHandler in filterTreeNode.Children)
            {
                SynchronizeChild(elementHandler);
            }
        }
        #endregion
    }
}
