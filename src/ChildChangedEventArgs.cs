using System;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    /// <summary>
    /// Carries the child entry that was added to or removed from an IFastTreeNode.
    /// </summary>
    public class ChildChangedEventArgs : EventArgs
    {
        private IFastTreeNode child;

        public ChildChangedEventArgs(IFastTreeNode child)
        {
            this.child = child;
        }

        public IFastTreeNode Child
        {
            get { return child; }
        }
    }
}
