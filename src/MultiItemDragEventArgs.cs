using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
	/// <summary>
	/// Event arguments for dragging multiple tree nodes.
	/// </summary>
	public class MultiItemDragEventArgs : ItemDragEventArgs
	{
		/// <summary>
		/// Stored as given, not copied, so later changes the caller makes to the collection show
		/// through Items.
		/// </summary>
		private ICollection<TreeNode> ItemCollection;

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiItemDragEventArgs"/> class.
		/// </summary>
		/// <param name="button">One of the MouseButtons values indicating which mouse button was pressed during the drag operation.</param>
		/// <param name="item">The tree node being dragged.</param>
		/// <param name="items">Collection of tree nodes being dragged.</param>
		public MultiItemDragEventArgs(MouseButtons button, TreeNode item, ICollection<TreeNode> items)
			: base(button, item)
		{
			ItemCollection = items;
		}

		/// <summary>
		/// Gets the items being dragged.
		/// </summary>
		public ICollection<TreeNode> Items
		{
			get { return ItemCollection; }
		}
	}
}
