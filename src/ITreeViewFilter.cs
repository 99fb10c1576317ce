/*
 * A predicate over one filter tree node, with an out flag about checking its children.
 */
namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public interface ITreeViewFilter
    {
        bool isTrue(IFilterTreeNode filterTreeNode, out bool checkChildrenIfFalse);
    }
}
