/*
 * Tests MultiSelectionTreeView's click selection and drag and drop, and ListViewSorterHelper's
 * column sorting. The test subclasses call the protected On methods directly in place of the
 * mouse, so the controls' own handling runs without real input. Each test gets a Form from Ui.Show
 * and disposes it at the end.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;
using Xunit;

namespace CommonControls.Tests
{
    /// <summary>
    /// Raises the events that the user's mouse would raise.
    /// </summary>
    internal class TestTreeView : MultiSelectionTreeView
    {
        /// <summary>
        /// Presses and releases the left button two pixels inside the node's bounds, so a hit test
        /// at that point finds the node.
        /// </summary>
        public void ClickNode(TreeNode node)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0));
        }

        /// <summary>
        /// Raises ItemDrag for the node, as a drag begun with the left button would.
        /// </summary>
        public void Drag(TreeNode node) { OnItemDrag(new ItemDragEventArgs(MouseButtons.Left, node)); }

        /// <summary>
        /// Returns the arguments so the test can read the Effect that the SelectedDragOver handler
        /// left on them.
        /// </summary>
        public DragEventArgs DragOverNode(TreeNode target) { DragEventArgs e = Over(target); OnDragOver(e); return e; }

        public void Drop(TreeNode target) { OnDragDrop(Over(target)); }

        /// <summary>
        /// DragEventArgs take screen coordinates, so the point inside the target is converted from
        /// client coordinates. The data object is empty and the effect starts at none, with Move
        /// allowed.
        /// </summary>
        private DragEventArgs Over(TreeNode target)
        {
            Point p = PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
            return new DragEventArgs(new DataObject(), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.None);
        }
    }

    internal class TestListView : ListView
    {
        /// <summary>
        /// Lets a test raise the header click of a column.
        /// </summary>
        public void ClickColumn(int column) { OnColumnClick(new ColumnClickEventArgs(column)); }
    }

    public class ListAndTreeViewTests
    {
        [Fact]
        public void AClickSelectsOneNodeAndRemovedNodesLeaveTheSelection()
        {
            TestTreeView tree = new TestTreeView();
            TreeNode n1 = new TreeNode("n1"), n2 = new TreeNode("n2"), parent = new TreeNode("p", new[] { n2 });
            tree.Nodes.AddRange(new[] { n1, parent, new TreeNode("n3") });
            parent.Expand();
            Form form = Ui.Show(tree);

            // Clicking n2 after n1 with no modifier keys replaces the selection, and n1 loses its
            // highlight.
            tree.ClickNode(n1);
            tree.ClickNode(n2);
            Assert.Equal(new[] { n2 }, tree.SelectedNodes);
            Assert.Equal(Color.Empty, n1.BackColor);

            // Removing the parent also removes its child n2, which leaves the selection.
            parent.Remove();
            Assert.Empty(tree.SelectedNodes);
            form.Dispose();
        }

        [Fact]
        public void DragsTheSelectedNodesAndDropsOnAnAcceptedTarget()
        {
            TestTreeView tree = new TestTreeView { SelectedDragging = true, AllowDrop = true };
            tree.Nodes.AddRange(new[] { new TreeNode("n1"), new TreeNode("n2"), new TreeNode("n3") });
            Form form = Ui.Show(tree);
            TreeNode n1 = tree.Nodes[0], n2 = tree.Nodes[1];
            ICollection<TreeNode> dragged = null;
            TreeNode droppedOn = null;
            tree.ItemsDrag += (s, e) => dragged = e.Items;
            // Accepts every target except n1.
            tree.SelectedDragOver += (s, e) => { if (e.SelectedNode != n1) e.Effect = DragDropEffects.Move; };
            tree.SelectedDragDrop += (s, e) => droppedOn = e.SelectedNode;

            tree.SelectedNode = n1;
            tree.Drag(n1);
            Assert.Equal(new[] { n1 }, dragged);

            // Over n1 the handler leaves the effect at none. Over n2 it accepts, and n2 is
            // highlighted as the drop target.
            Assert.Equal(DragDropEffects.None, tree.DragOverNode(n1).Effect);
            Assert.Equal(DragDropEffects.Move, tree.DragOverNode(n2).Effect);
            Assert.Equal(SystemColors.Highlight, n2.BackColor);

            // The drop reports n2 and clears its highlight.
            tree.Drop(n2);
            Assert.Same(n2, droppedOn);
            Assert.Equal(Color.Empty, n2.BackColor);
            form.Dispose();
        }

        [Fact]
        public void HeaderClicksSortAscendingThenDescendingAndNumbersAsNumbers()
        {
            TestListView list = new TestListView { View = View.Details };
            list.Columns.Add("Name");
            list.Columns.Add("Size");
            list.Items.AddRange(new[] { new ListViewItem(new[] { "b", "10" }), new ListViewItem(new[] { "c", "9" }), new ListViewItem(new[] { "a", "100" }) });
            ListViewSorterHelper sorter = new ListViewSorterHelper(list);
            sorter.SetComparer(1, new NumberItemComparer(1).Compare);
            Form form = Ui.Show(list);

            // Sizes compare by value, 9, 10, 100, where text order would give 10, 100, 9. A second
            // click on the same column reverses the order.
            list.ClickColumn(1);
            Assert.Equal(new[] { "9", "10", "100" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            list.ClickColumn(1);
            Assert.Equal(new[] { "100", "10", "9" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            // Column 0 has no comparer set and sorts its text ascending on the first click.
            list.ClickColumn(0);
            Assert.Equal(new[] { "a", "b", "c" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            form.Dispose();
        }
    }
}
