/*
 * Holds a set of tree view filters that can be added, removed one at a time or all at once,
 * listed, and run.
 */
using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public interface IFilterManager
    {
        void AddFilter(ITreeViewFilter f);

        void RemoveFilter(ITreeViewFilter f);

        void RemoveAllFilter();

        ICollection<ITreeViewFilter> Filters
        {
            get;
        }

        void RunFilters();
    }
}
