using System;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    /// <summary>
    /// Carries the child node that was added to or removed from an IFilterTreeNode.
    /// </summary>
    public class FilterTreeNodeChildEventArgs : EventArgs
    {
        private IFilterTreeNode child;

        public FilterTreeNodeChildEventArgs(IFilterTreeNode child)
        {
            this.child = child;
        }

        public IFilterTreeNode Child
        {
            get { return child; }
        }
    }
}
