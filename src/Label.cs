/*
 * Paints its text wrapped by characters to the label's current width, with LineDistance extra
 * pixels between lines, and sets its own height during each paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TELLEVAN.Windows.Forms
{
	public class Label : System.Windows.Forms.Label
	{ 
        /// <summary>
        /// Extra pixels added below each line, used both in the height and in each line's y offset.
        /// </summary>
        int lineDistance = 5;
        public int LineDistance
        {
            get
            {
                return lineDistance;
            }
            set
            {
                lineDistance = value;
            }
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            string s = this.Text;
            Font font = this.Font;
            SolidBrush brush = new SolidBrush(this.ForeColor);
            SizeF sf = g.MeasureString(this.Text, this.Font);
            // Estimates the line count from the whole text's width. For a 250-pixel text in a
            // 100-pixel label, 2.5 rounds to 2 (Convert.ToInt16 rounds half to even), giving 3
            // lines, so Height becomes (line height + 5) × 3.
            int len = this.Width > 0 ? System.Convert.ToInt16(sf.Width / this.Width) + 1 : 1;
            this.Height = System.Convert.ToInt16((sf.Height + lineDistance) * len);
            this.AutoSize = false;
            float xoffset = 0f;
            StringFormat sFormat = new StringFormat();
            int length = 1;
            // len now caps the number of lines at one per character.
            len = s.Length;

            for (int i = 0; i < len; i++)
            {
                int j = 0;
                // Finds the largest prefix length j that still fits within Width while j+1
                // characters do not. If the whole remaining text fits, the loop runs to the end
                // and j equals s.Length.
                for (; j < s.Length; j++)
                {
                    string t = s.Substring(0, j);
                    string u = s.Substring(0, j + 1);
                    SizeF sf2 = g.MeasureString(t, this.Font);
                    if (sf2.Width <= this.Width)
                        if (g.MeasureString(u, this.Font).Width > this.Width)
                        {
                            length = j;
                            break;
                        }
                }
                if (j == s.Length)
                {
                    string v = s;
                    e.Graphics.DrawString(v, font, brush, xoffset,
                        System.Convert.ToInt16(sf.Height * i) + i * lineDistance, sFormat);
                    return;
                }
                else
                {
                    string v = s.Substring(0, length);
                    s = s.Substring(length);
                    e.Graphics.DrawString(v, font, brush, xoffset, System.Convert.ToInt16(sf.Height * i) + i * lineDistance, sFormat);
                }
            }
        }
	}
}
