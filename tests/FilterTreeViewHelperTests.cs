/*
 * Checks FilterTreeViewHelper against a plain TreeView. The tests cover how the root's children
 * appear and expand, how filters hide nodes and lift matching descendants, and how nodes of one
 * group share a tree entry. They also check that the tree follows added, removed and renamed
 * nodes, and how GetTreeNode and FindNext locate nodes. Node objects form the element tree and
 * TextFilter supplies the filters. Tests that select or sort work with a Form and dispose it at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;
using Xunit;

namespace CommonControls.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with its own empty TreeView
    /// and helper.
    /// </summary>
    public class FilterTreeViewHelperTests
    {
        private readonly TreeView tree = new TreeView();
        private readonly FilterTreeViewHelper helper;

        public FilterTreeViewHelperTests()
        {
            helper = new FilterTreeViewHelper(tree);
        }

        /// <summary>
        /// Filtering can lift descendants to the top level, so these checks compare the shown texts
        /// as a sorted set rather than in tree order.
        /// </summary>
        private static string[] Sorted(TreeNodeCollection nodes)
        {
            return Ui.Texts(nodes).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void ShowsTheTreeAndBuildsChildNodesOnExpand()
        {
            // The root gets no tree node. "a" has a child, so it shows the expand sign through a
            // placeholder child, while "b" gets none.
            helper.RootElementHandler = new Node("root", null, new Node("a", null, new Node("a1")), new Node("b"));

            Assert.Equal(new[] { "a", "b" }, Ui.Texts(tree.Nodes));
            Assert.Empty(tree.Nodes[1].Nodes);
            TreeNode placeholder = tree.Nodes[0].Nodes[0];
            // The placeholder carries no element handlers, which lets callers tell it apart from
            // real nodes.
            Assert.Empty(FilterTreeViewHelper.GetElementHandlers(placeholder));

            // Expanding replaces the placeholder with the real child nodes.
            tree.Nodes[0].Expand();
            Assert.Equal(new[] { "a1" }, Ui.Texts(tree.Nodes[0].Nodes));
        }

        [Fact]
        public void FiltersHideFailingNodesAndShowTheirMatchingDescendants()
        {
            helper.RootElementHandler = new Node("root", null, new Node("a", null, new Node("ax1"), new Node("a2")), new Node("bx"));
            ITreeViewFilter one = new TextFilter("1");

            helper.AddFilter(new TextFilter("x"));
            // With "x", "a" fails but asks for its children, so "ax1" passes and shows at the top
            // level in place of "a". "a2" fails and "bx" passes.
            helper.RunFilters();
            Assert.Equal(new[] { "ax1", "bx" }, Sorted(tree.Nodes));

            helper.AddFilter(one);
            // Adding "1" leaves only "ax1", the one name that holds both "x" and "1".
            helper.RunFilters();
            Assert.Equal(new[] { "ax1" }, Ui.Texts(tree.Nodes));

            helper.RemoveFilter(one);
            helper.RunFilters();
            Assert.Equal(new[] { "ax1", "bx" }, Sorted(tree.Nodes));

            helper.RemoveAllFilter();
            // With no filters left, every node passes and the unfiltered top level returns.
            helper.RunFilters();
            Assert.Equal(new[] { "a", "bx" }, Sorted(tree.Nodes));
        }

        [Fact]
        public void FilterRules_AllFiltersMustPassAndChildrenAreCheckedOnlyWhenEveryFailingFilterAsks()
        {
            helper.RootElementHandler = new Node("root", null, new Node("a", null, new Node("xy")), new Node("bx"));

            // "a" fails both; "y" would check its children, "x" would not
            helper.AddFilter(new TextFilter("x", false));
            helper.AddFilter(new TextFilter("y"));
            // Both filters fail on "a", and "x" refuses the children, so "xy" is never reached.
            // "bx" fails "y", so the tree is empty.
            helper.RunFilters();
            Assert.Empty(tree.Nodes);

            helper.RemoveAllFilter();
            helper.AddFilter(new TextFilter("x"));
            helper.AddFilter(new TextFilter("y"));
            // Now both filters ask for the children, so "xy", which holds both letters, is shown.
            helper.RunFilters();
            Assert.Equal(new[] { "xy" }, Ui.Texts(tree.Nodes));
        }

        [Fact]
        public void NodesWithOneGroupIdShareOneEntry()
        {
            Node cs = new Node("Form1.cs", "Form1"), designer = new Node("Form1.Designer.cs", "Form1"), other = new Node("Other");
            helper.RootElementHandler = new Node("root", null, cs, designer, other);

            // The two Form1 nodes share one entry, shown with the text of the first.
            Assert.Equal(new[] { "Form1.cs", "Other" }, Ui.Texts(tree.Nodes));
            Assert.Equal(new IFilterTreeNode[] { cs, designer }, FilterTreeViewHelper.GetElementHandlers(tree.Nodes[0]));
            // The shared entry is listed twice but still yields its two nodes once each; with
            // "other" that makes three in all.
            ICollection<IFilterTreeNode> all = FilterTreeViewHelper.GetElementHandlers(
                new List<TreeNode> { tree.Nodes[0], tree.Nodes[1], tree.Nodes[0] });
            Assert.Equal(3, all.Count);
            Assert.Contains(other, all);
        }

        [Fact]
        public void Groups_NodesJoinAndLeaveTheSharedEntry()
        {
            Node root = new Node("root"), first = new Node("Form1.cs", "Form1"), second = new Node("Form1.resx", "Form1");
            helper.RootElementHandler = root;

            root.Add(first);
            root.Add(second);
            // A node that joins a group later merges into the existing entry.
            Assert.Equal(new[] { "Form1.cs" }, Ui.Texts(tree.Nodes));

            root.Remove(first);
            // Removing the group's first node keeps the entry, which now shows and holds the
            // second.
            Assert.Equal(new[] { "Form1.resx" }, Ui.Texts(tree.Nodes));
            Assert.Equal(new IFilterTreeNode[] { second }, FilterTreeViewHelper.GetElementHandlers(tree.Nodes[0]));

            root.Remove(second);
            // The entry goes once its last node leaves.
            Assert.Empty(tree.Nodes);
        }

        [Fact]
        public void TheTreeFollowsAddedRemovedAndChangedNodes()
        {
            Node a = new Node("a"), b = new Node("b"), root = new Node("root", null, a);
            helper.RootElementHandler = root;
            TreeNode aNode = tree.Nodes[0];

            a.Add(new Node("a1"));
            // Before "a" is expanded, a new child only adds the placeholder, so there is one child
            // node.
            Assert.Single(aNode.Nodes);
            aNode.Expand();
            // After expanding, added children appear at once as real nodes.
            a.Add(new Node("a2"));
            Assert.Equal(new[] { "a1", "a2" }, Ui.Texts(aNode.Nodes));

            root.Add(b);
            a.Rename("z");
            Assert.Equal(new[] { "z", "b" }, Ui.Texts(tree.Nodes));
            // A rename updates the text of the existing tree node rather than replacing it.
            Assert.Same(aNode, tree.Nodes[0]);

            root.Remove(a);
            Assert.Equal(new[] { "b" }, Ui.Texts(tree.Nodes));
        }

        [Fact]
        public void GetTreeNodeAndFindNext()
        {
            Node deep = new Node("Deep");
            helper.RootElementHandler = new Node("root", null, new Node("a", null, new Node("b", null, deep)), new Node("c"));
            Form form = Ui.Show(tree);

            // GetTreeNode builds the nodes of "a" and "b" on the way down, although neither was
            // expanded.
            TreeNode deepNode = helper.GetTreeNode(deep);
            Assert.Equal("Deep", deepNode.Text);
            Assert.Same(tree, deepNode.TreeView);

            // "eE" matches "Deep" without regard to case, and the match is selected and scrolled
            // into view.
            Assert.True(helper.FindNext("eE"));
            Assert.Same(deepNode, tree.SelectedNode);
            Assert.True(deepNode.IsVisible);

            // A failed search returns false and keeps the selection.
            Assert.False(helper.FindNext("nothing"));
            Assert.Same(deepNode, tree.SelectedNode);
            form.Dispose();
        }

        [Fact]
        public void FindNext_StartsAfterTheSelectionAndWrapsRound()
        {
            helper.RootElementHandler = new Node("root", null, new Node("x1", null, new Node("x2")), new Node("y"));
            Form form = Ui.Show(tree);
            tree.SelectedNode = tree.Nodes[0];

            // The search starts after "x1", so "x2" comes first. The next search passes "y", wraps
            // round and finds "x1".
            Assert.True(helper.FindNext("x"));
            Assert.Equal("x2", tree.SelectedNode.Text);
            Assert.True(helper.FindNext("x"));
            Assert.Equal("x1", tree.SelectedNode.Text);
            form.Dispose();
        }

        [Fact]
        public void GetTreeNode_OfAFilteredOutNodeIsNullAndItsShownDescendantStandsInItsPlace()
        {
            Node a = new Node("a"), ab = new Node("ab"), b = new Node("b");
            helper.RootElementHandler = new Node("root", null, new Node("x", null, a, ab), b);
            helper.AddFilter(new TextFilter("a"));
            helper.RunFilters();

            // "b" fails and has no children, so it has no tree node.
            Assert.Null(helper.GetTreeNode(b));
            // "x" fails but its children "a" and "ab" pass, so both stand at the top level with no
            // parent, "a" first.
            Assert.Same(tree.Nodes[0], helper.GetTreeNode(a));
            Assert.Null(helper.GetTreeNode(ab).Parent);
        }

        [Fact]
        public void TreeNodeComparerSortsEntriesByTheirFirstNode()
        {
            // The sorter is set before the root so that entries are sorted as they are inserted.
            tree.TreeViewNodeSorter = new TreeNodeComparer(
                Comparer<IFilterTreeNode>.Create((x, y) => string.Compare(((Node)x).Name, ((Node)y).Name, StringComparison.Ordinal)));
            Form form = Ui.Show(tree);

            helper.RootElementHandler = new Node("root", null, new Node("c"), new Node("a", "g"), new Node("z", "g"), new Node("b"));

            // "a" and "z" share one entry that sorts and shows as "a", its first node, which gives
            // a, b, c.
            Assert.Equal(new[] { "a", "b", "c" }, Ui.Texts(tree.Nodes));
            form.Dispose();
        }
    }
}
