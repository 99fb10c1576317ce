/*
 * Maps a source node's GroupId to the display child that groups every source node with that id, so
 * siblings that share an id share one display node.
 */
using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    internal class FilterTreeNodeGroupList
    {
        private IDictionary<string, FilterFastTreeNode> elementHandlerGroupIdToElementHandlerFastTreeNodeDictionary;

        public FilterTreeNodeGroupList()
        {
            elementHandlerGroupIdToElementHandlerFastTreeNodeDictionary = 
                new Dictionary<string, FilterFastTreeNode>();
        }

        public FilterFastTreeNode GetTreeNodeToElementHandlerGroup(IFilterTreeNode elementHandler)
        {
            FilterFastTreeNode treeNode;
            // A missing id leaves treeNode null, which callers read as meaning there is no group
            // yet.
            elementHandlerGroupIdToElementHandlerFastTreeNodeDictionary.TryGetValue(elementHandler.GroupId, out treeNode);
            return treeNode;
        }

        public void ConnectElementHandlerGroupWithTreeNode(IFilterTreeNode elementHandler, FilterFastTreeNode treeNode)
        {
            // Dictionary.Add throws on an id that is already mapped, so callers look up the id
            // first.
            elementHandlerGroupIdToElementHandlerFastTreeNodeDictionary.Add(elementHandler.GroupId, treeNode);
        }

        public void DisconnectElementHandlerGroupFromTreeNode(IFilterTreeNode elementHandler)
        {
            elementHandlerGroupIdToElementHandlerFastTreeNodeDictionary.Remove(elementHandler.GroupId);
        }
    }
}
