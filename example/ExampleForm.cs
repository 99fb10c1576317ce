/*
 * Builds a window with a searchable folder tree on the left and a details list on the right. The
 * constructor reads the whole folder into FileNode objects and hands the root to a
 * FilterTreeViewHelper, which fills the MultiSelectionTreeView. The sorter is installed before
 * that, so nodes are sorted as they are inserted. Selecting nodes refills the list with one row
 * per FileNode behind the selection. The Filter button replaces the helper's filters with one
 * WordFilter per word, and Find next searches onward from the selection. Dropping selected nodes
 * on a folder node moves their FileNodes, and the events this raises update the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;

namespace Example
{
    /// <summary>
    /// Puts the library's controls to work on a snapshot of a folder: a filterable, sortable tree
    /// with drag and drop, a sortable list of the selected nodes, and a "Windows" menu.
    /// </summary>
    internal class ExampleForm : Form
    {
        private TextBox searchText = new TextBox();
        private MultiSelectionTreeView tree = new MultiSelectionTreeView();
        private ListView details = new ListView();
        private FilterTreeViewHelper helper;
        private string title;

        public ExampleForm(string folder)
        {
            // Kept so the find handler can restore the caption after a failed search has appended
            // a note to it.
            title = "Example: " + Path.GetFullPath(folder);
            Text = title;
            Size = new Size(800, 500);

            MenuStrip menu = new MenuStrip();
            InnerWindowToolStripMenuItem windowsMenu = new InnerWindowToolStripMenuItem();
            windowsMenu.Text = "Windows";
            menu.Items.Add(windowsMenu);

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(CreateTreeWindow());
            split.Panel2.Controls.Add(CreateDetailsWindow());

            Controls.Add(split);
            // The menu is added after the fill-docked split, so it sits further back in the
            // z-order. WinForms docks back-most controls first, so the menu takes the top strip
            // and the split fills what is left.
            Controls.Add(menu);
            MainMenuStrip = menu;
            new FocusManager(this);

            helper = new FilterTreeViewHelper(tree);
            // Set before RootElementHandler so nodes are sorted as they are inserted. The casts
            // hold because every element handler in this tree is a FileNode. Names compare without
            // regard to case, so "b.txt" follows "A.txt".
            tree.TreeViewNodeSorter = new TreeNodeComparer(Comparer<IFilterTreeNode>.Create(
                (x, y) => string.Compare(((FileNode)x).Name, ((FileNode)y).Name, StringComparison.OrdinalIgnoreCase)));
            // FileNode's constructor reads this folder and all its subfolders here, so the tree
            // shows that snapshot and later changes on disk do not appear.
            helper.RootElementHandler = new FileNode(new DirectoryInfo(folder));
        }

        private InnerWindow CreateTreeWindow()
        {
            Button filterButton = new Button();
            filterButton.Text = "Filter";
            filterButton.Click += filterButton_Click;
            Button findButton = new Button();
            findButton.Text = "Find next";
            findButton.Click += findButton_Click;
            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Top;
            bar.AutoSize = true;
            bar.Controls.AddRange(new Control[] { searchText, filterButton, findButton });

            tree.Dock = DockStyle.Fill;
            tree.AllowDrop = true;
            // With this set, dragging over and dropping on nodes raise SelectedDragOver and
            // SelectedDragDrop, which carry the node under the pointer.
            tree.SelectedDragging = true;
            tree.AfterSelect += tree_AfterSelect;
            tree.ItemsDrag += tree_ItemsDrag;
            tree.SelectedDragOver += tree_SelectedDragOver;
            tree.SelectedDragDrop += tree_SelectedDragDrop;

            return CreateInnerWindow("Tree", bar, tree);
        }

        private InnerWindow CreateDetailsWindow()
        {
            details.Dock = DockStyle.Fill;
            details.View = View.Details;
            details.Columns.Add("Name", 200);
            details.Columns.Add("Size", 100);
            ListViewSorterHelper sorter = new ListViewSorterHelper(details);
            // Column 1 holds sizes, so it is compared as numbers: 9, 10, 100 rather than the text
            // order 10, 100, 9. Column 0 keeps the default order.
            sorter.SetComparer(1, new NumberItemComparer(1).Compare);

            return CreateInnerWindow("Details", details);
        }

        /// <summary>
        /// The controls are docked below the caption, in the order given.
        /// </summary>
        private static InnerWindow CreateInnerWindow(string windowTitle, params Control[] controls)
        {
            InnerWindow window = new InnerWindow();
            window.Title = windowTitle;
            window.Dock = DockStyle.Fill;
            // Each control is brought to the front after it is added, so earlier controls end up
            // further back and are docked first. In the tree window the bar takes the top and the
            // tree fills the rest.
            foreach (Control control in controls)
            {
                window.Controls.Add(control);
                control.BringToFront();
            }

            return window;
        }

        private void filterButton_Click(object sender, EventArgs e)
        {
            // Old filters are dropped first, so each click filters by the current text alone. A
            // blank text adds no filter, and RunFilters then shows the whole tree again.
            helper.RemoveAllFilter();
            // Each word becomes its own filter and a node must pass all of them. For "form cs", a
            // name must contain both "form" and "cs", in any order, ignoring case.
            foreach (string word in searchText.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                helper.AddFilter(new WordFilter(word));
            }

            helper.RunFilters();
        }

        private void findButton_Click(object sender, EventArgs e)
        {
            // FindNext searches onward from the selected node and wraps round once. On a miss the
            // selection stays and only the caption reports it.
            if (helper.FindNext(searchText.Text))
            {
                Text = title;
                // the selection is painted while the tree has the focus
                tree.Focus();
            }
            else
            {
                Text = title + " (nothing found: " + searchText.Text + ")";
            }
        }

        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            details.BeginUpdate();
            details.Items.Clear();
            // GetElementHandlers yields every FileNode behind the selected nodes, so one tree node
            // that groups Form1.cs and Form1.resx gives two rows. Folders show size 0 because only
            // files set it.
            foreach (FileNode node in FilterTreeViewHelper.GetElementHandlers(tree.SelectedNodes))
            {
                details.Items.Add(new ListViewItem(new[] { node.Name, node.Size.ToString() }));
            }

            details.EndUpdate();
        }

        private void tree_ItemsDrag(object sender, MultiItemDragEventArgs e)
        {
            // The dragged nodes travel as the data object itself, and GetDraggedNodes reads them
            // back by type.
            tree.DoDragDrop(e.Items, DragDropEffects.Move);
        }

        private static ICollection<TreeNode> GetDraggedNodes(DragEventArgs e)
        {
            // Null when the data holds no List<TreeNode>, as for a drag from another program; the
            // drag-over handler then leaves the effect at none.
            return e.Data.GetData(typeof(List<TreeNode>)) as ICollection<TreeNode>;
        }

        private void tree_SelectedDragOver(object sender, SelectedDragEventArgs e)
        {
            ICollection<TreeNode> dragged = GetDraggedNodes(e);
            IList<IFilterTreeNode> target = FilterTreeViewHelper.GetElementHandlers(e.SelectedNode);
            // Accepts only nodes from this tree, never a drop on one of the dragged nodes, and
            // only onto an entry whose first FileNode is a folder. Count > 0 rules out the
            // placeholder child of an unexpanded node, which has no element handlers.
            if (dragged != null && !dragged.Contains(e.SelectedNode) && target.Count > 0 && ((FileNode)target[0]).IsFolder)
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        private void tree_SelectedDragDrop(object sender, SelectedDragEventArgs e)
        {
            // MoveTo changes only the snapshot and raises the removed and added events that update
            // the tree. Each FileNode of a grouped entry is moved.
            FileNode target = (FileNode)FilterTreeViewHelper.GetElementHandlers(e.SelectedNode)[0];
            foreach (FileNode node in FilterTreeViewHelper.GetElementHandlers(GetDraggedNodes(e)))
            {
                node.MoveTo(target);
            }
        }

        /// <summary>
        /// Windows Forms and OLE drag and drop need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Shows the folder given as the first argument, or else the current directory.
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : "."));
        }
    }
}
