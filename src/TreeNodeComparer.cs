/*
 * Orders WinForms tree nodes by the first source node behind each of them, using the supplied
 * comparer. Example: nodes showing groups [A, B] and [C] compare as A against C.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public class TreeNodeComparer : IComparer
    {
        private IComparer<IFilterTreeNode> elementHandlerComparer;

        public TreeNodeComparer(IComparer<IFilterTreeNode> elementHandlerComparer)
        {
            // The comparer is stored without a check and is called only when both sides have a
            // source node.
            this.elementHandlerComparer = elementHandlerComparer;
        }

        public int Compare(object x, object y)
        {           
            IFilterTreeNode leftFilterTreeNode = GetFirstElementHandler(x);
            IFilterTreeNode rightFilterTreeNode = GetFirstElementHandler(y);

            if (leftFilterTreeNode != null && rightFilterTreeNode != null)
            {
                return elementHandlerComparer.Compare(leftFilterTreeNode, rightFilterTreeNode);
            }

            // If either node has no FilterFastTreeNode or no source node, the two nodes count as
            // equal.
            return 0;
        }

        private IFilterTreeNode GetFirstElementHandler(object obj)
        {
            FilterFastTreeNode fastTreeNode = FastTreeViewHelper.GetFastTreeNode(obj as TreeNode) as FilterFastTreeNode;

            if (fastTreeNode != null && fastTreeNode.FilterTreeNodes.Count > 0)
            {
                return fastTreeNode.FilterTreeNodes[0];
            }

            return null;
        }

        public IComparer<IFilterTreeNode> ElementHandlerComparer
        {
            get { return elementHandlerComparer; }
        }
    }
}
