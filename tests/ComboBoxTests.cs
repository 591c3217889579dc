/*
 * Drives the ComboBox as a user would, over a three-row table whose Name column is shown and whose
 * Id column is the value. One test types into the inner text box to filter the drop-down list,
 * picks a row with keys, and toggles the list with the inner button. The other sets SelectedValue
 * and reads the text back.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    public class ComboBoxTests
    {
        static ComboBox Fruits()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Id", typeof(int));
            dt.Rows.Add("Apple", 1);
            dt.Rows.Add("Apricot", 2);
            dt.Rows.Add("Banana", 3);
            ComboBox combo = new ComboBox();
            combo.TextField = "Name";
            combo.ValueField = "Id";
            combo.DataSource = dt;
            return combo;
        }

        /// <summary>
        /// Searches depth-first: each child is tested and then searched before its next sibling, so
        /// the first match in that order is returned, or null.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void TypingFiltersTheListAndEnterPicksARow()
        {
            ComboBox combo = Fruits();
            int changes = 0;
            // ct is raised once per change of the inner text, as the count of two below shows.
            combo.ct += delegate { changes++; };
            System.Windows.Forms.Form form = UI.Show(combo);
            System.Windows.Forms.TextBox box = Find<System.Windows.Forms.TextBox>(combo);
            ListBox list = Find<ListBox>(combo);

            box.Text = "A";
            box.Text = "Ap";
            // After "Ap" only Apple and Apricot remain in the list, and the list is shown.
            Assert.Equal("Apple,Apricot", string.Join(",", list.Items.Cast<object>()));
            Assert.Equal(2, changes);
            Assert.True(list.Visible);

            // Down, then Enter on row 1, chooses Apricot: its Name becomes the text and its Id,
            // the int 2, becomes the value.
            UI.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Down));
            list.SelectedIndex = 1;
            UI.Raise(list, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal("Apricot", combo.Text);
            Assert.False(list.Visible);
            Assert.Equal("Apricot", combo.SelectedText);
            Assert.Equal(2, combo.SelectedValue);

            System.Windows.Forms.Button button = Find<System.Windows.Forms.Button>(combo);
            // The inner button toggles the list: the first click shows it and the second hides it.
            button.PerformClick();
            Assert.True(list.Visible);
            button.PerformClick();
            Assert.False(list.Visible);
            form.Close();
        }

        [Fact]
        public void SelectedValueShowsItsRowAndReadsBack()
        {
            ComboBox combo = Fruits();
            System.Windows.Forms.Form form = UI.Show(combo);

            combo.SelectedValue = 3;
            Assert.Equal("Banana", combo.Text);
            Assert.Equal(3, combo.SelectedValue);
            Assert.Equal("Banana", combo.SelectedText);

            // 99 matches no Id, so the earlier row stays selected.
            combo.SelectedValue = 99;
            Assert.Equal("Banana", combo.Text);
            Assert.Equal(3, combo.SelectedValue);
            form.Close();
        }
    }
}
