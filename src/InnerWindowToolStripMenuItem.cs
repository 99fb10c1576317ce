/* Menu item that offers functionality for the dynamic creation of sub-items
 * with the help of the "InnerWindow" controls and performs the expanding and collapsing of panels.
 */

using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
	public class InnerWindowToolStripMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// Drop-down entry for one InnerWindow, created already checked. The check mark stands for
		/// "the window's splitter panel is visible", and a click toggles it by collapsing or
		/// expanding panels.
		/// </summary>
		private class InnerWindowManager : ToolStripMenuItem
		{
			private InnerWindow window;
			public InnerWindowManager(InnerWindow w) : base(w.Title)
			{
				Checked = true;
				this.window = w;
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				// Checked is only cleared when collapsing succeeds. If no SplitterPanel encloses
				// the window, the mark stays set.
				if (Checked)
					Checked = !CollapseControl(window);
				else
					Checked = ExpandControl(window);
			}

			private bool IsCollapsed(SplitterPanel Panel)
			{
				SplitContainer container = (SplitContainer)Panel.Parent;
				if (Panel == container.Panel1)
					return container.Panel1Collapsed;
				else return container.Panel2Collapsed;
			}
			private void Collapse(SplitterPanel Panel, bool collapse)
			{
				SplitContainer container = (SplitContainer)Panel.Parent;
				if (Panel == container.Panel1)
					container.Panel1Collapsed = collapse;
				else container.Panel2Collapsed = collapse;
			}
			private SplitterPanel GetNeighborPanel(SplitterPanel Panel)
			{
				SplitContainer container = (SplitContainer)Panel.Parent;
				if (Panel == container.Panel1)
					return container.Panel2;
				else return container.Panel1;
			}
			/// <summary>
			/// Stops at the nearest SplitterPanel ancestor. If its sibling panel is already
			/// collapsed, collapsing this one too would empty the container, so the whole
			/// SplitContainer is collapsed one level higher instead. Returns false when no
			/// SplitterPanel encloses the control.
			/// </summary>
			private bool CollapseControl(Control c)
			{
				Control parent = c.Parent;
				for (Control p = parent; p != null; p = p.Parent)
				{
					if (p is SplitterPanel)
					{
						SplitterPanel neighbor = GetNeighborPanel((SplitterPanel)p);
						if (IsCollapsed(neighbor))
							return CollapseControl(p.Parent);
						else
						{
							Collapse((SplitterPanel)p, true);
							return true;
						}
					}
				}
				return false;
			}
			/// <summary>
			/// Expands the enclosing container first. If that changed anything, the sibling panel
			/// is collapsed so only this window's side shows. Otherwise a collapsed panel is
			/// reopened. If the panel is already visible, the search goes on to higher
			/// SplitterPanels, and it returns false only when none changed.
			/// </summary>
			private bool ExpandControl(Control c)
			{
				Control parent = c.Parent;
				for (Control p = parent; p != null; p = p.Parent)
				{
					if (p is SplitterPanel)
					{
						if (ExpandControl(p.Parent))
						{
							SplitterPanel neighbor = GetNeighborPanel((SplitterPanel)p);
							Collapse(neighbor, true);
							return true;
						}
						else if (IsCollapsed((SplitterPanel)p))
						{
							Collapse((SplitterPanel)p, false);
							return true;
						}
					}
				}
				return false;
			}
		}


		private bool isCreated;

		public InnerWindowToolStripMenuItem()
		{
			isCreated = false;
		}


		private static IEnumerable<ToolStripMenuItem> GetAllInnerWindowToolStripItems(Control root)
		{
			foreach (InnerWindow w in GetAllInnerWindows(root))
				yield return new InnerWindowManager(w);
		}

		/// <summary>
		/// Depth-first search whose descent stops at each InnerWindow, so an InnerWindow nested
		/// inside another is not listed.
		/// </summary>
		internal static IEnumerable<InnerWindow> GetAllInnerWindows(Control root)
		{
			foreach( Control child in root.Controls)
			{
				InnerWindow w = child as InnerWindow;
				if (w != null)
					yield return w;
				else
				{
					foreach (InnerWindow w2 in GetAllInnerWindows(child))
						yield return w2;
				}
			}
		}

		private void CreateMenuItems(Form form)
		{
			//recursively iterate through all controls of the form and find InnerWindow instances
			this.DropDownItems.Clear();
			foreach (ToolStripMenuItem item in GetAllInnerWindowToolStripItems(form))
				this.DropDownItems.Add(item);
		}

		protected override void OnDropDownShow(EventArgs e)
		{
			base.OnDropDownShow(e);
			
			// The items are built once, on the first opening outside the designer, so windows
			// added later get no entry. If the owner's top-level control is not a Form, the build
			// is retried on the next opening.
			if (!DesignMode && !isCreated)
			{
				ToolStrip toolStrip = this.Owner;
				Form form = toolStrip.TopLevelControl as Form;
				if (form != null)
				{
					CreateMenuItems(form);
					isCreated = true;
				}
			}
		}

	}
}
