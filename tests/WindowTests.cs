/*
 * Tests for the inner window controls. They check that the InnerWindow caption label shows the
 * title, docks at the top and changes colour with focus. They check that FocusManager keeps only
 * the last entered window active. They check that InnerWindowToolStripMenuItem lists the windows
 * and collapses or expands their SplitContainer panels. Each test builds a form, moves focus
 * through ActiveControl or clicks menu items, asserts, and then disposes the form.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.FlexRayMM.GUI.CommonControls;
using Xunit;

namespace CommonControls.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// The TextBox child gives focus somewhere inside the window, and the out parameter hands
        /// it back so the test can enter the window.
        /// </summary>
        private static InnerWindow Window(string title, out TextBox textBox)
        {
            InnerWindow window = new InnerWindow();
            window.Title = title;
            textBox = new TextBox();
            window.Controls.Add(textBox);
            return window;
        }

        private static Label Caption(InnerWindow window)
        {
            // Single expects exactly one Label among the window's direct controls and throws on
            // none or several.
            return window.Controls.OfType<Label>().Single();
        }

        [Fact]
        public void InnerWindowShowsItsTitleAndTurnsActiveWhenEntered()
        {
            TextBox inside, outside = new TextBox();
            InnerWindow window = Window("Tree", out inside);
            Form form = Ui.Show(outside, window);
            // Focus starts outside, so the caption should first show the inactive colour.
            form.ActiveControl = outside;

            Assert.Equal("Tree", Caption(window).Text);
            Assert.Equal(DockStyle.Top, Caption(window).Dock);
            Assert.Equal(SystemColors.InactiveCaption, Caption(window).BackColor);

            form.ActiveControl = inside;
            Assert.Equal(SystemColors.ActiveCaption, Caption(window).BackColor);
            form.Dispose();
        }

        [Fact]
        public void FocusManagerKeepsOnlyTheLastEnteredWindowActive()
        {
            TextBox first, second;
            InnerWindow one = Window("one", out first), two = Window("two", out second);
            two.Top = 200;
            Form form = new Form();
            form.Controls.AddRange(new Control[] { one, two });
            // The manager is created on the form before it is shown.
            FocusManager manager = new FocusManager(form);
            form.Show();

            // Entering first and then second must leave only the second window active.
            form.ActiveControl = first;
            form.ActiveControl = second;

            Assert.Same(two, manager.CurrentWindow);
            Assert.Equal(SystemColors.ActiveCaption, Caption(two).BackColor);
            Assert.Equal(SystemColors.InactiveCaption, Caption(one).BackColor);
            form.Dispose();
        }

        [Fact]
        public void WindowsMenuListsTheWindowsAndCollapsesAndExpandsTheirPanels()
        {
            TextBox unused;
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(Window("Tree", out unused));
            split.Panel2.Controls.Add(Window("Details", out unused));
            InnerWindowToolStripMenuItem menu = new InnerWindowToolStripMenuItem { Text = "Windows" };
            MenuStrip strip = new MenuStrip();
            strip.Items.Add(menu);
            Form form = Ui.Show(split, strip);

            menu.ShowDropDown();
            // Ordering by text descending gives "Tree" before "Details", since 'T' sorts after
            // 'D', whatever order the menu uses.
            ToolStripMenuItem[] items = menu.DropDownItems.Cast<ToolStripMenuItem>().OrderByDescending(i => i.Text).ToArray();
            Assert.Equal(new[] { "Tree", "Details" }, items.Select(i => i.Text));
            // Both panels start expanded, so every item starts checked.
            Assert.All(items, i => Assert.True(i.Checked));

            // Clicking "Tree" collapses Panel1 and unchecks the item.
            items[0].PerformClick();
            Assert.True(split.Panel1Collapsed);
            Assert.False(items[0].Checked);

            // the last shown panel of the container stays
            items[1].PerformClick();
            // Panel1 is already collapsed, so the click on "Details" leaves Panel2 open and its
            // item checked.
            Assert.False(split.Panel2Collapsed);
            Assert.True(items[1].Checked);

            // A second click on "Tree" expands Panel1 again and checks the item.
            items[0].PerformClick();
            Assert.False(split.Panel1Collapsed);
            Assert.True(items[0].Checked);
            // Disposing closes the form, so no window is left over for the next test.
            form.Dispose();
        }
    }
}
