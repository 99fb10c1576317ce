using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System;
using System.Collections;


namespace torneTec.FlexRayMM.GUI.CommonControls
{
	/// <summary>
	/// Compares two item texts alphabetically
	/// </summary>
	public class AlphabeticItemComparer : Comparer<ListViewItem>
	{
		private int index;
		/// <summary>
		/// Initializes a new instance of the <see cref="AlphabeticItemComparer"/> class.
		/// </summary>
		/// <param name="index">Index of the SubItem to compare.</param>
		public AlphabeticItemComparer(int index)
		{
			this.index = index;
		}

		/// <summary>
		/// Compares the item at the given index from two ListViewItems alphabetically.
		/// </summary>
		/// <param name="x">first ListViewItem to compare</param>
		/// <param name="y">second ListViewItem to compare</param>
		/// <returns>the value returned by CompareTo when comparing
		/// the item at the given index, which is interpreted as string.</returns>
		public override int Compare(ListViewItem x, ListViewItem y)
		{
			return (x.SubItems[index].Text).CompareTo(y.SubItems[index].Text);
		}
	}

	/// <summary>
	/// Compares two item texts as numbers
	/// </summary>
	public class NumberItemComparer : Comparer<ListViewItem>
	{
		private int index;
		/// <summary>
		/// Initializes a new instance of the <see cref="NumberItemComparer"/> class.
		/// </summary>
		/// <param name="index">Index of the SubItem to compare.</param>
		public NumberItemComparer(int index)
		{
			this.index = index;
		}
		/// <summary>
		/// Compares the item at the given index from two ListViewItems numeric-wise.
		/// </summary>
		/// <param name="x">first ListViewItem to compare</param>
		/// <param name="y">second ListViewItem to compare</param>
		/// <returns>the value returned by CompareTo when comparing
		/// the item at the given index, which is interpreted as int.</returns>
		public override int Compare(ListViewItem x, ListViewItem y)
		{
			//int.Parse may throw exception when it fails, so you should make sure that
			//elements from ListView.Items are indeed numbers
			return int.Parse(x.SubItems[index].Text).CompareTo(int.Parse(y.SubItems[index].Text));
		}
	}

	/// <summary>
	/// The Information of a single ListView column. It's reasonable to have
	/// one such object per displayed column.
	/// </summary>
	internal class ListViewColumn
	{
		private SortOrder sortOrder;
		private Comparison<ListViewItem> compareTo;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewColumn"/> class.
		/// </summary>
		/// <param name="compareTo">Callback delegate called to compare two ListViewItems.</param>
		public ListViewColumn(Comparison<ListViewItem> compareTo)
		{
			this.compareTo = compareTo;
			this.sortOrder = SortOrder.None;
		}

		/// <summary>
		/// The column’s sortOrder.
		/// </summary>
		public SortOrder SortOrder
		{
			get
			{
				return sortOrder;
			}
			set
			{
				sortOrder = value;
			}
		}

		/// <summary>
		/// The callback called when the two items need to be compared for this column.
		/// </summary>
		public Comparison<ListViewItem> CompareTo
		{
			get
			{
				return compareTo;
			}
			set
			{
				compareTo = value;
			}
		}
	}

	/// <summary>
	/// An implementation of IComparer that compares two ListViewItems
	/// ordered by a given sort order	.
	/// </summary>
	internal class ListViewItemComparer : IComparer
	{
		/// <summary>
		/// The comparison to use to sort items
		/// </summary>
		private Comparison<ListViewItem> compareTo;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewItemComparer"/> class.
		/// </summary>
		/// <param name="order">The <see cref="F:System.Windows.Forms.SortOrder"/> to use when comparing the ListViewItems.</param>
		/// <param name="compareTo">Delegate to call to compare two ListViewItems</param>
		public ListViewItemComparer(SortOrder order, Comparison<ListViewItem> compareTo)
		{
			// Both None and Descending give the reversed comparison.
			if (order == SortOrder.Ascending)
				this.compareTo = compareTo;
			else
				this.compareTo = (item1, item2) => { return compareTo(item2, item1); };
		}

		/// <summary>
		/// Compares the two objects using the following method:
		/// We compare the objects using their types, e.g. if both are ListViewItems, compare
		/// them using the column we are sorting in.
		/// Returns 0, when it's not possible to compare, e.g. one or both parameters are
		/// of unknown types.
		/// </summary>
		/// <returns>the value of comparing the two given objects, 0 when not comparable</returns>
		public int Compare(object x, object y)
		{
			// Non-ListViewItem or null arguments compare as equal, which leaves their relative
			// order to the sort algorithm.
			ListViewItem item1 = (x as ListViewItem);
			ListViewItem item2 = (y as ListViewItem);
			if (item1 != null && item2 != null)
				return compareTo(item1, item2);
			else
				return 0;
		}
	}

	/// <summary>
	/// Helper class to provide sortable ListViews that display the sorting order
	/// by showing triangles in the column headers.
	/// </summary>
	public class ListViewSorterHelper
	{
		/// <summary>
		/// All our columns we have in our listview. The order in this list
		/// must be the same as the order in the listview. In other words:
		/// columns[0] needs to be the first column in the ListView, columns[1]
		/// is the second column, and so on...
		/// </summary>
		private List<ListViewColumn> columns;
		/// <summary>
		/// Which column is the last to be sorted.
		/// </summary>
		private int currentSortedColumn;

		/// <summary>
		/// When the user clicks some column to change the sorting order,
		/// we need to react and adapt the sort triangle shown in that
		/// column.
		/// </summary>
		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListView listView = (sender as ListView); 
			if (listView == null)
				return;

			//reset sort order of old column to "None", we will now set the new
			//sort order in the next step, this avoids weird side-effects like
			//when having a listview with three columns [asc, desc, desc] and
			//then clicking on the third column. Without resetting to "None",
			//we would get [asc, desc, asc].
			if (e.Column != currentSortedColumn)
			{
				// -1 marks that no column has been sorted yet.
				if (currentSortedColumn > -1)
					columns[currentSortedColumn].SortOrder = SortOrder.None;
				currentSortedColumn = e.Column;
			}
			//actually shift the sort order of the clicked-at column
			switch (columns[e.Column].SortOrder)
			{
				case SortOrder.None:
					columns[e.Column].SortOrder = SortOrder.Ascending;
					break;
				case SortOrder.Ascending:
					columns[e.Column].SortOrder = SortOrder.Descending;
					break;
				case SortOrder.Descending:
					columns[e.Column].SortOrder = SortOrder.Ascending;
					break;
			}
			//tell listview to adapt it's sorting to the current columns order
			listView.Refresh();
			// A new comparer is built on every click, so a comparison changed through SetComparer
			// takes effect on the next click.
			listView.ListViewItemSorter = new ListViewItemComparer(columns[e.Column].SortOrder, columns[e.Column].CompareTo);
		}

		/// <summary>
		/// Called by the ListView to draw a specific item.
		/// </summary>
		private void listView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			// Only the headers are custom drawn; items keep the default rendering, which OwnerDraw
			// would otherwise suppress.
			e.DrawDefault = true;
		}

		/// <summary>
		/// Draw a Column in a ListView.
		/// </summary>
		/// <param name="sender"/>
		/// <param name="e"/>
		private void listView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			DrawButtonBackground(e);
			// The arrow glyph uses the Marlett font at 90% of the header font size. This font is
			// allocated on every header paint and disposed after it.
			using (Font arrowFont = new Font("Marlett", e.Font.Size * 0.9f, FontStyle.Regular))
			{
				int minTextWidth = DrawText(e, arrowFont);
				DrawArrow(e, arrowFont, minTextWidth);
			}
			DrawBottomLine(e);
		}

		private static void DrawButtonBackground(DrawListViewColumnHeaderEventArgs e)
		{
			//we need to get button state from the know selection state
			//for the rest we need to consider normal and pressed state
			//only as mouse events don't happen in design mode
			PushButtonState state = (e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected ?
					PushButtonState.Pressed : PushButtonState.Normal;
			//draw the background of the column using the default button drawing
			ButtonRenderer.DrawButton(e.Graphics, e.Bounds, state);
		}

		/// <summary>
		/// Returns the width of the drawn text.
		/// </summary>
		private int DrawText(DrawListViewColumnHeaderEventArgs e, Font arrowFont)
		{
			//get the real textsize and drawing area of the column header and
			//draw it with the retrieved width for the text, so the arrow
			//has space to be displayed
			Size textSize = TextRenderer.MeasureText(e.Graphics, GetSortingString(e), arrowFont, e.Bounds.Size, TextFormatFlags.VerticalCenter);
			// The text area is the header width minus the arrow's width, clamped at 0 for very
			// narrow columns. For example, a 100 px header with a 12 px arrow leaves 88 px for the
			// text.
			Rectangle textBounds = new Rectangle(e.Bounds.Location, new Size(Math.Max(0, e.Bounds.Size.Width - textSize.Width), e.Bounds.Height));
			//if the column is pressed/clicked/selected, move the text a little bit to
			//make it LOOK like pressed.
			//NOTE: this seems to be kind of a "hack", but one can't replicate the animation
			//the button shows without copying it's whole code. So we need to live with the empirically found
			//right x,y values.
			if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected)
				textBounds = new Rectangle(textBounds.Location.X + 1, textBounds.Location.Y + 1, textBounds.Size.Width, textBounds.Size.Height - 1);
			int minTextWidth;
			TextFormatFlags format = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
			Size requiredSize = TextRenderer.MeasureText(e.Graphics, e.Header.Text, e.Font, textBounds.Size, format);
			if (requiredSize.Width <= textBounds.Size.Width)
			{
				TextRenderer.DrawText(e.Graphics, e.Header.Text, e.Font, textBounds,
					e.ForeColor, format);
				minTextWidth = requiredSize.Width;
			}
			else
			{
				//rather draw an ellipsis behind the text which is too long
				minTextWidth = textBounds.Size.Width;
				TextRenderer.DrawText(e.Graphics, e.Header.Text, e.Font, textBounds, e.ForeColor, format);
			}
			return minTextWidth;
		}

		private string GetSortingString(DrawListViewColumnHeaderEventArgs e)
		{
			// Relies on columns staying index-aligned with the ListView; columns added after
			// construction have no entry and throw here.
			switch (columns[e.ColumnIndex].SortOrder)
			{
				case SortOrder.Ascending:
					// In Marlett, "t" and "u" draw the up and down triangles. An empty string
					// means no arrow, and the measured arrow width is then 0.
					return "t";
				case SortOrder.Descending:
					return "u";
				default:
					return "";
			}
		}

		/// <summary>
		/// Draws the up/down triangle .
		/// </summary>
		private void DrawArrow(DrawListViewColumnHeaderEventArgs e, Font arrowFont, int minTextWidth)
		{
			//we just give the arrow the rest of the space we still have to the right
			Rectangle arrowBounds = new Rectangle(e.Bounds.X + minTextWidth, e.Bounds.Y, e.Bounds.Width - minTextWidth, e.Bounds.Height);
			//from MSDN: Marlett: Displays many classic Windows operating system user interface elements,
			//such as the glyphs for the title bars and interior buttons for ListView.
			TextRenderer.DrawText(e.Graphics, GetSortingString(e), arrowFont, arrowBounds, SystemColors.ControlDark,
					TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Draws the horizontal line of the drop-down button.
		/// </summary>
		private static void DrawBottomLine(DrawListViewColumnHeaderEventArgs e)
		{
			// The line is drawn on the header's last pixel row.
			e.Graphics.DrawLine(SystemPens.InactiveCaption, new Point(e.Bounds.X, e.Bounds.Y + e.Bounds.Size.Height - 1),
				new Point(e.Bounds.X + e.Bounds.Size.Width, e.Bounds.Y + e.Bounds.Size.Height - 1));
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewSorterHelper"/> class.
		/// </summary>
		/// <param name="listView">the ListView instance to create a sorting helper for</param>
		public ListViewSorterHelper(ListView listView)
		{
			//set ListView owner draw so our events are fired
			listView.OwnerDraw = true;
			//add handlers for drawing column headers
			listView.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(listView_DrawColumnHeader);
			//add handlers for drawing items
			listView.DrawItem += new DrawListViewItemEventHandler(listView_DrawItem);
			//add an handler for sorting items at all
			listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);

			//our internal list doesn't know about any columns, get those from the ListView
			columns = new List<ListViewColumn>();
			foreach (ColumnHeader header in listView.Columns)
			{
				// Every column starts with alphabetic comparison of its own subitem; use
				// SetComparer to switch a column, for example to NumberItemComparer.
				columns.Add(new ListViewColumn(new AlphabeticItemComparer(header.Index).Compare));
			}
			//by default, no column is sorted
			currentSortedColumn = -1;
		}

		/// <summary>
		/// Sets the comparer instance for a specific column.
		/// </summary>
		/// <param name="index">The column index.</param>
		/// <param name="comparer">The comparison callback.</param>
		public void SetComparer(int index, Comparison<ListViewItem> comparer)
		{
			// Index must be a valid column index that existed when the helper was constructed.
			columns[index].CompareTo = comparer;
		}

	}
}
