/*
 * Tests the TextBox number mode and the wrapping Label. Type raises the key events and then
 * changes the text itself, so a refused key stays out only if the box changes the text back. The
 * tests check that letters, signs and extra decimals are kept out, that clearing the box restores
 * the default, and that contradicting settings are refused with one message box. The Label test
 * checks that its height fits the wrapped lines plus LineDistance.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    public class TextBoxLabelTests
    {
        /// <summary>Types one key (or a backspace) at the end of the box, as a user does: key-down, key-press, then the text changes.</summary>
        static void Type(TextBox box, char key)
        {
            // Casting the upper-cased char to Keys gives the key code for letters, digits and
            // backspace.
            UI.Raise(box, "OnKeyDown", new KeyEventArgs((Keys)char.ToUpper(key)));
            box.SelectionStart = box.Text.Length;
            UI.Raise(box, "OnKeyPress", new KeyPressEventArgs(key));
            box.Text = key == '\b' ? box.Text.Substring(0, box.Text.Length - 1) : box.Text + key;
        }

        [Fact]
        public void OnlyNumberKeepsTheTextAValidNumber()
        {
            TextBox box = new TextBox();
            box.OnlyNumber = true;
            box.NumericType = TextBox.NumericTypes.Int32;
            box.LessThanZero = false;
            box.DefaultValue = "0";
            System.Windows.Forms.Form form = UI.Show(box);

            Type(box, '1');
            Type(box, '2');
            Assert.Equal("12", box.Text);
            Type(box, 'a');
            // '-' is refused because LessThanZero is false, and '.' because Int32 has no decimals.
            Type(box, '-');
            Type(box, '.');
            Assert.Equal("12", box.Text);
            box.Text = "34";
            Assert.Equal("34", box.Text);
            Type(box, '\b');
            // Deleting the last digit empties the box, which then falls back to DefaultValue "0".
            // The next digit replaces that 0 instead of giving "05".
            Type(box, '\b');
            Assert.Equal("0", box.Text);
            Type(box, '5');
            Assert.Equal("5", box.Text);

            box.NumericType = TextBox.NumericTypes.Decimal;
            box.DecimalDigits = "2";
            // With two decimal digits, the point, 2 and 3 are kept and the 4 is refused.
            foreach (char c in ".234")
            {
                Type(box, c);
            }
            Assert.Equal("5.23", box.Text);
            form.Close();
        }

        [Fact]
        public void ContradictingSettingsShowAMessageAndKeepTheOldValue()
        {
            TextBox box = new TextBox();
            box.OnlyNumber = true;
            box.DefaultValue = "1.5";

            // Int32 contradicts the default 1.5, so a message is shown and the type stays Double,
            // its value before the assignment.
            Assert.Equal(1, UI.AnswerMessageBoxes(delegate { box.NumericType = TextBox.NumericTypes.Int32; }));
            Assert.Equal(TextBox.NumericTypes.Double, box.NumericType);
            box.LessThanZero = false;
            // Each refused value leaves the previous one in place; for DecimalDigits that is the
            // empty initial value.
            Assert.Equal(1, UI.AnswerMessageBoxes(delegate { box.DefaultValue = "-2"; }));
            Assert.Equal("1.5", box.DefaultValue);
            Assert.Equal(1, UI.AnswerMessageBoxes(delegate { box.DecimalDigits = "1.5"; }));
            Assert.Equal("", box.DecimalDigits);
        }

        [Fact]
        public void LabelWrapsItsTextAndFitsItsHeight()
        {
            Label label = new Label();
            label.LineDistance = 4;
            label.Text = "The quick brown fox jumps over the lazy dog and keeps on running";
            System.Windows.Forms.Form form = UI.Show(label);
            using (Bitmap bitmap = new Bitmap(400, 400))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                SizeF size = g.MeasureString(label.Text, label.Font);
                // The width is the one-line width divided by 2.3, so the text needs three lines.
                // The same Graphics measures and paints, so the sizes agree.
                label.Width = (int)(size.Width / 2.3f);
                UI.Raise(label, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 400, 400)));
                // Each line takes its height plus LineDistance 4, so three lines give round((h +
                // 4) × 3).
                Assert.Equal((int)System.Math.Round((size.Height + 4) * 3), label.Height);
                // A width of 0 gives a single line.
                label.Width = 0;
                UI.Raise(label, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 400, 400)));
                Assert.Equal((int)System.Math.Round(size.Height + 4), label.Height);
            }
            form.Close();
        }
    }
}
