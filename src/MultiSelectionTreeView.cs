/*
 * Extends the WinForms TreeView with multi-selection, where Ctrl-click toggles a node and
 * Shift-click selects a range, and with an optional drag mode that highlights the node under the
 * cursor. A private collection tracks the selection and paints selected nodes with the system
 * highlight colors, so the click handlers treat a node whose BackColor is Color.Empty as
 * unselected. OnMouseDown and OnKeyDown set a selection mode from the modifier keys, and
 * OnBeforeSelect reads that mode once to update the collection and then resets it to Single.
 * During a drag, SelectedDragOver handlers decide whether the node under the cursor accepts the
 * data, and the node's colors are saved while it is highlighted and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SystemColors = System.Drawing.SystemColors;
using Color = System.Drawing.Color;
using System.Drawing;
using System.ComponentModel;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public class MultiSelectionTreeView : TreeView
    {
        /// <summary>
        /// Selected nodes in the order they were added; the collection also sets their colors and
        /// repaints them on Enter and Leave.
        /// </summary>
        private MultiSelectCollection m_SelectedNodes;
        /// <summary>
        /// Set by the mouse and key handlers and read by OnBeforeSelect, which puts it back to
        /// Single after each selection.
        /// </summary>
        private SelectionState Mode;
        /// <summary>
        /// When true, drag-over and drop events are turned into SelectedDragOver and
        /// SelectedDragDrop events for the node under the cursor.
        /// </summary>
        private bool selectedDragging;
        /// <summary>
        /// Node currently highlighted as the drag target; the two fields below keep its colors from
        /// before it was highlighted.
        /// </summary>
        TreeNode LastSelectedParentTreeNode;
        Color SavedBackColorOfParentTreeNode = Color.Empty;
        Color SavedForeColorOfParentTreeNode = Color.Empty;

        public MultiSelectionTreeView()
        {
            m_SelectedNodes = new MultiSelectCollection(this);
            Mode = SelectionState.Single;
            selectedDragging = false;
        }

        [Browsable(false)]
        public ICollection<TreeNode> SelectedNodes
        {
            get
            {
                // Before the selection is returned, entries that no longer belong to this tree are
                // dropped. The live collection is returned, not a copy, so a caller that adds or
                // removes through it also changes node colors.
                if (Nodes.Count == 0 && m_SelectedNodes.Count > 0)
                {
                    m_SelectedNodes.Clear();
                }
                else
                {
                    m_SelectedNodes.CheckAllAndRefresh();
                }
                return m_SelectedNodes;
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        public bool SelectedDragging
        {
            get
            {
                return selectedDragging;
            }
            set
            {
                if (selectedDragging != value)
                {
                    selectedDragging = value;
                }
            }
        }

        [Category("Action")]
        public event EventHandler<MultiItemDragEventArgs> ItemsDrag;

        [Category("Drag Drop")]
        public event EventHandler<SelectedDragEventArgs> SelectedDragOver;

        [Category("Drag Drop")]
        public event EventHandler<SelectedDragEventArgs> SelectedDragDrop;

        protected virtual void OnItemsDrag(MultiItemDragEventArgs e)
        {
            if (ItemsDrag != null)
            {
                ItemsDrag(this, e);
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);

            // Handlers get a snapshot of the selection, so later selection changes do not change
            // the list they were given.
            ICollection<TreeNode> nodes = new List<TreeNode>(m_SelectedNodes);
            OnItemsDrag(new MultiItemDragEventArgs(e.Button, (TreeNode)e.Item, nodes));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            if (selectedDragging)
            {
                // The effect starts as None. A SelectedDragOver handler must set some other effect
                // both to accept the drop and to get the target highlighted.
                e.Effect = DragDropEffects.None;
                // Drag coordinates are in screen space and must be converted to client space
                // before GetNodeAt.
                TreeNode NodeToTarget = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
                if (NodeToTarget != null)
                {
                    // The new args copy e.Effect, which is None at this point, so each handler
                    // starts from None.
                    SelectedDragEventArgs se = new SelectedDragEventArgs(e, NodeToTarget);
                    OnSelectedDragOver(se);
                    if (se.Effect != DragDropEffects.None)
                    {
                        SelectParentNode(NodeToTarget);
                        e.Effect = se.Effect;
                    }
                }
                // A refused node or empty space gives back the colors of the last highlighted
                // target.
                if (e.Effect == DragDropEffects.None)
                {
                    UnselectOldParentNode();
                }
            }
        }

        protected override void OnDragLeave(System.EventArgs e)
        {
            base.OnDragLeave(e);

            if (selectedDragging)
            {
                // When the cursor leaves the control, the highlighted target gets its saved colors
                // back.
                UnselectOldParentNode();
            }
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);

            if (selectedDragging)
            {
                // The highlight is removed before the drop handlers run, so the target already
                // shows its saved colors when they see it.
                UnselectOldParentNode();

                TreeNode NodeToTarget = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
                // A drop onto empty space raises no SelectedDragDrop event.
                if (NodeToTarget != null)
                {
                    SelectedDragEventArgs se = new SelectedDragEventArgs(e, NodeToTarget);
                    OnSelectedDragDrop(se);
                }
            }
        }

        protected virtual void OnSelectedDragOver(SelectedDragEventArgs e)
        {
            if (SelectedDragOver != null)
            {
                SelectedDragOver(this, e);
            }
        }

        protected virtual void OnSelectedDragDrop(SelectedDragEventArgs e)
        {
            if (SelectedDragDrop != null)
            {
                SelectedDragDrop(this, e);
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);

            // Setting SelectedNode in code raises this with action Unknown, which would force
            // Single mode. OnMouseDown uses the Immediately modes to mark those assignments, so a
            // Ctrl or Shift click keeps its multi mode here, and the action check below is
            // skipped.
            if (Mode == SelectionState.MultiCntrImmediately)
            {
                Mode = SelectionState.MultiCntr;
            }
            else if (Mode == SelectionState.MultiShiftImmediately)
            {
                Mode = SelectionState.MultiShift;
            }
            else if (e.Action == TreeViewAction.Collapse || e.Action == TreeViewAction.Expand ||
                     e.Action == TreeViewAction.Unknown)
            {
                Mode = SelectionState.Single;
            }

            // Single mode replaces the whole selection with the new node; Add ignores a null node.
            if (Mode == SelectionState.Single)
            {
                m_SelectedNodes.Clear();
                m_SelectedNodes.Add(e.Node);
            }
            else if (Mode == SelectionState.MultiCntr)
            {
                // An empty back color means the node is not selected, so it is added. Otherwise it
                // is deselected, the native selection change is cancelled, and AfterSelect is
                // raised with a null node.
                if (e.Node.BackColor == Color.Empty)
                {
                    m_SelectedNodes.Add(e.Node);
                }
                else
                {
                    m_SelectedNodes.Remove(e.Node);
                    e.Cancel = true;
                    OnAfterSelect(new TreeViewEventArgs(null));
                }
            }
            else if (Mode == SelectionState.MultiShift)
            {
                // The selection is rebuilt as the visible range from the Shift anchor to this
                // node.
                m_SelectedNodes.ClearAllAndAddShift(e.Node);
            }

            // The mode applies to one selection only.
            Mode = SelectionState.Single;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // ModifierKeys is compared exactly, so Ctrl+Shift matches neither test and resets to
            // Single. Ctrl alone leaves the current mode unchanged.
            if (Control.ModifierKeys == Keys.Shift)
            {
                Mode = SelectionState.MultiShift;
            }
            else if (Control.ModifierKeys != Keys.Control)
            {
                Mode = SelectionState.Single;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The selection is decided before base.OnMouseDown runs. Clicks outside the label,
            // image, indent or right-of-label areas return null here and are passed straight to
            // the base class.
            TreeNode ClickedNode = GetClickedNode(e.Location);
            if (ClickedNode != null)
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    // A Ctrl-click toggles the node based on its current highlight.
                    if (ClickedNode.BackColor == Color.Empty)
                    {
                        // add a node
                        Mode = SelectionState.MultiCntrImmediately;
                        this.SelectedNode = ClickedNode;
                    }
                    else
                    {
                        // remove node
                        Mode = SelectionState.MultiCntr;
                        this.SelectedNode = null;
                    }
                }
                else if (Control.ModifierKeys == Keys.Shift)
                {
                    // The Immediately mode lets the SelectedNode assignment below reach
                    // OnBeforeSelect as a range selection.
                    Mode = SelectionState.MultiShiftImmediately;
                    this.SelectedNode = ClickedNode;
                }
                else
                {
                    Mode = SelectionState.Single;
                    // A plain click on a node that is already highlighted clears SelectedNode
                    // instead of assigning it again.
                    if (ClickedNode.BackColor == Color.Empty)
                    {
                        this.SelectedNode = ClickedNode;
                    }
                    else
                    {
                        this.SelectedNode = null;
                    }
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Does nothing if no drag target is highlighted. If the target was also a selected node,
        /// its saved colors are the selection colors, so it stays highlighted.
        /// </summary>
        private void UnselectOldParentNode()
        {
            if (LastSelectedParentTreeNode != null)
            {
                LastSelectedParentTreeNode.ForeColor = SavedForeColorOfParentTreeNode;
                LastSelectedParentTreeNode.BackColor = SavedBackColorOfParentTreeNode;
                LastSelectedParentTreeNode = null;
            }
        }

        private void SelectParentNode(TreeNode Node)
        {
            // Skipping the same node matters: highlighting it again would overwrite the saved
            // colors with the highlight colors, and its original colors would be lost.
            if (LastSelectedParentTreeNode != Node)
            {
                UnselectOldParentNode();

                LastSelectedParentTreeNode = Node;
                SavedForeColorOfParentTreeNode = Node.ForeColor;
                SavedBackColorOfParentTreeNode = Node.BackColor;

                LastSelectedParentTreeNode.ForeColor = SystemColors.HighlightText;
                LastSelectedParentTreeNode.BackColor = SystemColors.Highlight;
            }
        }

        private TreeNode GetClickedNode(Point p)
        {
            TreeViewHitTestInfo hti = HitTest(p);
            // The hit location is a set of flags, so each area is tested by masking.
            if ((hti.Location & TreeViewHitTestLocations.Label) == TreeViewHitTestLocations.Label ||
                (hti.Location & TreeViewHitTestLocations.Image) == TreeViewHitTestLocations.Image ||
                (hti.Location & TreeViewHitTestLocations.Indent) == TreeViewHitTestLocations.Indent ||
                (hti.Location & TreeViewHitTestLocations.RightOfLabel) == TreeViewHitTestLocations.RightOfLabel)
            {
                return hti.Node;
            }
            return null;
        }

        /// <summary>
        /// MultiCntr toggles one node and MultiShift selects a range. The Immediately variants mark
        /// Ctrl and Shift clicks that assign SelectedNode in code.
        /// </summary>
        private enum SelectionState { Single, MultiCntr, MultiCntrImmediately, MultiShift, MultiShiftImmediately }

        /// <summary>
        /// Ordered list of selected nodes. Adding a node highlights it, and removing or clearing
        /// resets its colors to Color.Empty. ShiftStartTreeNode is the range anchor: it is the last
        /// node added and is cleared when that node is removed or the list is cleared.
        /// </summary>
        private class MultiSelectCollection : ICollection<TreeNode>
        {
            List<TreeNode> List;
            TreeNode ShiftStartTreeNode;
            TreeView Parent;
            public MultiSelectCollection(TreeView Parent)
            {
                List = new List<TreeNode>();
                this.Parent = Parent;
                this.ShiftStartTreeNode = null;
                // The handlers keep the collection tied to the control's focus, repainting the
                // selection on Enter and Leave.
                Parent.Enter += delegate(object sender, EventArgs e) { Activate(); };
                Parent.Leave += delegate(object sender, EventArgs e) { Deactivate(); };
            }

            public TreeNode this[int index]
            {
                get
                {
                    return List[index];
                }
            }

            /// <summary>
            /// A node that is already present is stored again. Each Add also moves the Shift anchor
            /// to that node.
            /// </summary>
            public void Add(TreeNode item)
            {
                if (item != null)
                {
                    MakeBlue(item);
                    List.Add(item);
                    this.ShiftStartTreeNode = item;
                }
            }

            public void Clear()
            {
                foreach (TreeNode n in List)
                {
                    MakeWhite(n);
                }
                List.Clear();
                this.ShiftStartTreeNode = null;
            }

            public bool Contains(TreeNode item)
            {
                return List.Contains(item);
            }

            public void CopyTo(TreeNode[] array, int arrayIndex)
            {
                List.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return List.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Colors are reset even when the node is not in the list; the return value tells
            /// whether it was found.
            /// </summary>
            public bool Remove(TreeNode item)
            {
                if (item != null)
                {
                    MakeWhite(item);
                    if (ShiftStartTreeNode == item)
                    {
                        this.ShiftStartTreeNode = null;
                    }
                    return List.Remove(item);
                }
                return false;
            }

            public IEnumerator<TreeNode> GetEnumerator()
            {
                return List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return List.GetEnumerator();
            }

            private void MakeBlue(TreeNode Node)
            {
                if (Node != null)
                {
                    Node.BackColor = SystemColors.Highlight;
                    Node.ForeColor = SystemColors.HighlightText;
                }
            }

            private void MakeWhite(TreeNode Node)
            {
                if (Node != null)
                {
                    Node.BackColor = Color.Empty;
                    Node.ForeColor = Color.Empty;
                }
            }

            /// <summary>
            /// The anchor is kept through this rebuild, because nodes are added with List.Add
            /// rather than Add, so repeated Shift-clicks all extend from the same start. With no
            /// anchor, the first root node is used.
            /// </summary>
            public void ClearAllAndAddShift(TreeNode item)
            {
                foreach (TreeNode n in List)
                {
                    MakeWhite(n);
                }

                List.Clear();

                if (ShiftStartTreeNode == null)
                {
                    ShiftStartTreeNode = Parent.Nodes[0];
                }

                if (ShiftStartTreeNode != null)
                {
                    TreeNode BeginNode;
                    TreeNode EndNode;
                    // Compare returns a negative value when the anchor comes earlier in display
                    // order. For example, with roots A (expanded, children A1 and A2) and B, an
                    // anchor of A1 and a click on B gives Begin A1 and End B.
                    if (Compare(ShiftStartTreeNode, item) < 0)
                    {
                        BeginNode = ShiftStartTreeNode;
                        EndNode = item;
                    }
                    else
                    {
                        BeginNode = item;
                        EndNode = ShiftStartTreeNode;
                    }
                    List.Clear();
                    // The walk visits only visible nodes. Continuing the example: A1, then its
                    // sibling A2, then A2 has no next sibling so it climbs to A and moves on to B,
                    // where it stops. B is then added after the loop, giving A1, A2 and B.
                    for (TreeNode Node = BeginNode; Node != EndNode; Node = GetNextOpenNode(Node, true))
                    {
                        List.Add(Node);
                        MakeBlue(Node);
                    }
                    List.Add(EndNode);
                    MakeBlue(EndNode);
                }
            }

            /// <summary>
            /// Entries whose node now belongs to another tree view or to none are dropped without
            /// changing their colors. The index only advances when an entry is kept, because
            /// RemoveAt shifts the remaining entries down.
            /// </summary>
            public void CheckAllAndRefresh()
            {
                int i = 0;
                while (i < List.Count)
                {
                    if (List[i].TreeView == Parent)
                    {
                        i++;
                    }
                    else
                    {
                        List.RemoveAt(i);
                    }
                }
                if (ShiftStartTreeNode != null && ShiftStartTreeNode.TreeView != Parent)
                {
                    ShiftStartTreeNode = null;
                }
            }

            /// <summary>
            /// Runs on Enter and repaints every selected node with the active highlight colors.
            /// </summary>
            private void Activate()
            {
                foreach (TreeNode n in List)
                {
                    n.ForeColor = SystemColors.HighlightText;
                    n.BackColor = SystemColors.Highlight;
                }
            }

            /// <summary>
            /// Runs on Leave. With HideSelection, selected nodes take the tree's back color;
            /// otherwise they take InactiveBorder. Their BackColor is still set, not Empty, so the
            /// click handlers still treat them as selected.
            /// </summary>
            private void Deactivate()
            {
                if (Parent.HideSelection)
                {
                    foreach (TreeNode n in List)
                    {
                        n.ForeColor = Color.Empty;
                        n.BackColor = Parent.BackColor;
                    }
                }
                else
                {
                    foreach (TreeNode n in List)
                    {
                        n.ForeColor = Color.Empty;
                        n.BackColor = SystemColors.InactiveBorder;
                    }
                }
            }

            /// <summary>
            /// Returns the next node in visible order, or null after the last one. WithChildren is
            /// false when climbing to a parent, so the walk does not go back down into the children
            /// it just left.
            /// </summary>
            private TreeNode GetNextOpenNode(TreeNode Node, bool WithChildren)
            {
                if (WithChildren && Node.Nodes.Count > 0 && Node.IsExpanded)
                {
                    return Node.Nodes[0];
                }
                else if (Node.NextNode != null)
                {
                    return Node.NextNode;
                }
                else if (Node.Parent != null)
                {
                    return GetNextOpenNode(Node.Parent, false);
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// The sign of the result gives display order. Nodes with the same parent compare by
            /// index, and root nodes count as sharing a null parent. Otherwise the deeper node
            /// climbs until the levels match. A tie then means the shallower node is an ancestor,
            /// so it comes first: Compare(A, A1) reaches Compare(A, A) = 0 and returns -1.
            /// </summary>
            private int Compare(TreeNode A, TreeNode B)
            {
                if (A.Level == B.Level)
                {
                    if (A.Parent == B.Parent)
                    {
                        return A.Index - B.Index;
                    }
                    else
                    {
                        return Compare(A.Parent, B.Parent);
                    }
                }
                else
                {
                    int c;
                    if (A.Level < B.Level)
                    {
                        c = Compare(A, B.Parent);
                        if (c == 0)
                        {
                            return -1;
                        }
                        else
                        {
                            return c;
                        }
                    }
                    else
                    {
                        c = Compare(A.Parent, B);
                        if (c == 0)
                        {
                            return 1;
                        }
                        else
                        {
                            return c;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the data, key state, coordinates, allowed effect and current effect from the original
    /// drag args, and adds the node under the cursor. Effect changes made by handlers land on this
    /// copy, and OnDragOver copies them back.
    /// </summary>
    public class SelectedDragEventArgs : DragEventArgs
    {
        TreeNode selectedNode;

        public SelectedDragEventArgs(DragEventArgs e, TreeNode selectedNode)
            : base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
        {
            this.selectedNode = selectedNode;
        }

        public TreeNode SelectedNode
        {
            get { return selectedNode; }
        }
    }
}
