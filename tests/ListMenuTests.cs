/*
 * Tests ListMenu, which builds clickable items from table rows whose codes nest by prefix.
 * Two-character codes are top items, and a longer code sits under the item whose code it extends,
 * as 0101 under 01 and 010101 under 0101. Items are Button controls inside a Panel that scrolls
 * against a VScrollBar. Helpers read the visible items' codes and places, and Tree follows the
 * NextButton, ChildButton and ParentButton links. The tests cover expanding on click, ordering by
 * code for any row order, row and multi-line layout, and scrolling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    public class ListMenuTests
    {
        static DataTable Rows(string codes)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Code");
            dt.Columns.Add("Name");
            foreach (string code in codes.Split(','))
            {
                dt.Rows.Add(code, "Item " + code);
            }
            return dt;
        }

        static ListMenu Menu(int height)
        {
            ListMenu menu = new ListMenu();
            menu.Height = height;
            // Rows are ordered and nested by Code; Name is each item's text and Code its value.
            menu.SortColumn = "Code";
            menu.TextColName = "Name";
            menu.ValueColName = "Code";
            return menu;
        }

        /// <summary>
        /// The first Panel among the menu's children holds the item buttons.
        /// </summary>
        static Panel Items(ListMenu menu)
        {
            foreach (Control c in menu.Controls)
            {
                if (c is Panel)
                {
                    return (Panel)c;
                }
            }
            return null;
        }

        static VScrollBar VBar(ListMenu menu)
        {
            VScrollBar bar = null;
            foreach (Control c in menu.Controls)
            {
                // Keeps the last VScrollBar found, or null if there is none.
                bar = c as VScrollBar ?? bar;
            }
            return bar;
        }

        /// <summary>The codes of the items shown, top to bottom, each with its top.</summary>
        static string Shown(ListMenu menu)
        {
            SortedList<int, string> shown = new SortedList<int, string>();
            foreach (Button b in Items(menu).Controls)
            {
                if (b.Visible)
                {
                    // SortedList orders the items by top and throws on a repeated key, so two
                    // visible items at the same height fail the test.
                    shown.Add(b.Top, b.Code + "@" + b.Top);
                }
            }
            return string.Join(" ", shown.Values);
        }

        static Button Item(ListMenu menu, string code)
        {
            foreach (Button b in Items(menu).Controls)
            {
                if (b.Code == code)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>The whole tree as the items link it: code, then (sub-items).</summary>
        static string Tree(Button first)
        {
            string s = "";
            for (Button b = first; b != null; b = b.NextButton)
            {
                // Every item in one chain must share the first item's parent, so a sibling linked
                // under the wrong parent fails here.
                Assert.Same(first.ParentButton, b.ParentButton);
                s += " " + b.Code + (b.ChildButton == null ? "" : "(" + Tree(b.ChildButton) + ")");
            }
            return s.Trim();
        }

        [Fact]
        public void ClickExpandsAndCollapsesSubItems()
        {
            ListMenu menu = Menu(300);
            menu.DataSource = Rows("0201,01,0101,02,0102,03");
            int clicks = 0;
            menu.Click += delegate { clicks++; };
            System.Windows.Forms.Form form = UI.Show(menu);
            // Items are 22 pixels apart; at first only the top level shows, because 0101, 0102 and
            // 0201 are collapsed.
            Assert.Equal("01@0 02@22 03@44", Shown(menu));

            // The first click shows one message box and expands 01: its children fill 22 and 44
            // and push 02 and 03 down two rows. It also makes 01 the Value and raises Click once.
            Assert.Equal(1, UI.AnswerMessageBoxes(Item(menu, "01").PerformClick));
            Assert.Equal("01@0 0101@22 0102@44 02@66 03@88", Shown(menu));
            Assert.Equal("01", menu.Value);
            Assert.Equal(1, clicks);

            // A second click collapses 01 and restores the first layout.
            UI.AnswerMessageBoxes(Item(menu, "01").PerformClick);
            Assert.Equal("01@0 02@22 03@44", Shown(menu));
            form.Close();
        }

        /// <summary>
        /// Each case lists the rows in a different order. The expected tree is ordered by code and
        /// nests each code under its prefix, so 010101 lands under 0101 even when listed before it,
        /// and 03 comes before 16 and 24.
        /// </summary>
        [Theory]
        [InlineData("01,02,03", "01 02 03")]
        [InlineData("01,010101,0101,02", "01(0101(010101)) 02")]
        [InlineData("0101,01,02,0201", "01(0101) 02(0201)")]
        [InlineData("01,0101,02,0102,0201,03", "01(0101 0102) 02(0201) 03")]
        [InlineData("16,24,03,1601,2401,1602", "03 16(1601 1602) 24(2401)")]
        public void EveryRowOrderGivesEachItemOnceInCodeOrder(string codes, string tree)
        {
            ListMenu menu = Menu(300);
            System.Windows.Forms.Form form = UI.Show(menu);
            menu.DataSource = Rows(codes);

            // RootButton leads from any item to the first top item, where the Tree walk starts.
            Assert.Equal(tree, Tree(((Button)Items(menu).Controls[0]).RootButton));
            form.Close();
        }

        [Fact]
        public void WithoutSortColumnTheFirstColumnHoldsTheCodes()
        {
            // No SortColumn or ValueColName is set, so the Code column, first in the table,
            // supplies the codes.
            ListMenu menu = new ListMenu();
            menu.TextColName = "Name";
            menu.DataSource = Rows("02,01,0101");
            System.Windows.Forms.Form form = UI.Show(menu);

            Assert.Equal("01(0101) 02", Tree(((Button)Items(menu).Controls[0]).RootButton));
            form.Close();
        }

        /// <summary>Each shown item's code and place, in menu order.</summary>
        static string Places(ListMenu menu)
        {
            string s = "";
            foreach (Button b in Items(menu).Controls)
            {
                s += " " + b.Code + "@" + b.Left + "," + b.Top;
            }
            return s.Trim();
        }

        [Fact]
        public void TopAlignmentLaysTheItemsInRows()
        {
            // A height of 44 fits two rows of 22, so a third row in lines needs the scroll bar.
            ListMenu menu = Menu(44);
            menu.Alignment = ListMenu.AlignMode.TOP;
            menu.Width = 225;
            ListMenu lines = Menu(44);
            lines.Alignment = ListMenu.AlignMode.TOP;
            lines.Width = 150;
            lines.MultiLine = true;
            System.Windows.Forms.Form form = UI.Show(menu, lines);
            menu.DataSource = Rows("01,0101,02");
            lines.DataSource = Rows("05,01,02,03,04");

            // On one line the top items sit side by side with 02 at left 150, and the sub-item
            // 0101 adds no control to the panel.
            Assert.Equal("01@0,0 02@150,0", Places(menu));
            // With MultiLine, a width of 150 holds two 75-pixel items per row. They are placed in
            // row order, 05 first at 0,0, while Places lists the controls in code order.
            Assert.Equal("01@75,0 02@0,22 03@75,22 04@0,44 05@0,0", Places(lines));
            // Three rows reach 44 + 22 = 66 pixels, more than the height of 44, so the bar is
            // shown.
            Assert.True(VBar(lines).Visible);
            form.Close();
        }

        [Fact]
        public void ScrollBarAndWheelMoveTheItems()
        {
            // Six items of 22 need 132 pixels, more than 60, so the bar shows against the right
            // edge of the item panel.
            ListMenu menu = Menu(60);
            menu.DataSource = Rows("01,02,03,04,05,06");
            System.Windows.Forms.Form form = UI.Show(menu);
            Panel items = Items(menu);
            VScrollBar bar = VBar(menu);

            Assert.True(bar.Visible);
            Assert.Equal(items.Right, bar.Left);
            // The bar's value is the number of pixels the panel moves up.
            bar.Value = 40;
            UI.Raise(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbTrack, 40));
            Assert.Equal(-40, items.Top);
            // A wheel delta of 120, one notch, moves the panel down 30 pixels, from -40 to -10.
            UI.Raise(menu, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Assert.Equal(-10, items.Top);
            form.Close();
        }
    }
}
