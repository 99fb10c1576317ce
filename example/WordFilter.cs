using System;
using torneTec.FlexRayMM.GUI.CommonControls;

namespace Example
{
    /// <summary>
    /// Passes a node whose name contains the word, ignoring case; a node that fails has its
    /// children checked, so its matching descendants stay in view.
    /// </summary>
    internal class WordFilter : ITreeViewFilter
    {
        private string word;

        public WordFilter(string word)
        {
            this.word = word;
        }

        public bool isTrue(IFilterTreeNode filterTreeNode, out bool checkChildrenIfFalse)
        {
            checkChildrenIfFalse = true;
            return ((FileNode)filterTreeNode).Name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
