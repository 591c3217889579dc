/*
 * Behaves as a filtering drop-down: a text box and button sit in a top panel, and a list box below
 * appears on demand. One DataTable backs the list, with one column giving each row's display text
 * and another its value; the column setters recompute flags recording whether those columns exist.
 * Typing, the button or the Down key call ContextChange, which lists the rows whose text contains
 * the typed text, expands the control and raises ct. Picking an item with Enter or the mouse
 * copies its text into the text box and collapses the control.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TELLEVAN.Windows.Forms
{
	public class ComboBox : System.Windows.Forms.UserControl
	{
		internal System.Windows.Forms.Panel Panel1;
		internal System.Windows.Forms.Button Button1;
		internal System.Windows.Forms.TextBox ZNList;
		internal System.Windows.Forms.ListBox ListBox1;

		public delegate void ChangeText(object sender, EventArgs e);
		/// <summary>
		/// Raised at the end of ContextChange, and only when the table has at least one row.
		/// </summary>
		public event ComboBox.ChangeText ct;

		/// <summary>
		/// Re-entry guard: the code writes ZNList.Text, which raises TextChanged, and this flag
		/// makes the nested ContextChange return at once instead of rebuilding the list.
		/// </summary>
		private bool m_bInnerChanging = false;
		private DataTable dt;
		string sTextField = "";
		string sValueField = "";

		/// <summary>
		/// Shares the same table as DataSource; if the named columns are absent, rows read as empty
		/// text and a null value.
		/// </summary>
		public DataTable ZNListData
		{
			get { return dt; }
			set
			{
				dt = value;
				hasTextField = false;
				hasValueField = false;
				if (dt != null)
				{
					hasTextField = dt.Columns.Contains(sTextField);
					hasValueField = dt.Columns.Contains(sValueField);
				}
			}
		}

		public DataTable DataSource
		{
			get { return dt; }
			set
			{
				dt = value;
				hasTextField = false;
				hasValueField = false;
				if (dt != null)
				{
					hasTextField = dt.Columns.Contains(sTextField);
					hasValueField = dt.Columns.Contains(sValueField);
				}
			}
		}

		/// <summary>
		/// Reads and writes the same display column as TextField.
		/// </summary>
		public string ZNListDataValue
		{
			get { return sTextField; }
			set
			{
				sTextField = value;
				hasTextField = false;
				if (dt != null)
				{
					hasTextField = dt.Columns.Contains(sTextField);
				}
			}
		}

		public string TextField
		{
			get { return sTextField; }
			set
			{
				sTextField = value;
				hasTextField = false;
				if (dt != null)
				{
					hasTextField = dt.Columns.Contains(sTextField);
				}
			}
		}

		public string ValueField
		{
			get { return sValueField; }
			set
			{
				sValueField = value;
				hasValueField = false;
				if (dt != null)
				{
					hasValueField = dt.Columns.Contains(sValueField);
				}
			}
		}

		/// <summary>
		/// Setting the text fires TextChanged, which rebuilds and expands the list;
		/// ResetSize(false) then collapses it again.
		/// </summary>
		public override string Text
		{
			get
			{
				return ZNList.Text;
			}
			set
			{
				ZNList.Text = value;
				ResetSize(false);
			}
		}

		/// <summary>
		/// The getter returns the selected list item, which can differ from what the setter puts in
		/// the text box.
		/// </summary>
		public string SelectedText
		{
			get
			{
				string s = "";
				if (ListBox1.SelectedItem != null)
				{
					s = ListBox1.SelectedItem.ToString();
				}
				return s;
			}
			set
			{
				ZNList.Text = value;
				ResetSize(false);
			}
		}

		public object SelectedValue
		{
			get
			{
				object objRes = null;
				if (ListBox1.SelectedItem != null)
				{
					// Every item added by this class is a ListItem, so the cast holds.
					objRes = ((ListItem)ListBox1.SelectedItem).Value;
				}
				return objRes;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				if (dt == null)
				{
					return;
				}
				int intRows = dt.Rows.Count;
				if (intRows == 0)
				{
					return;
				}
				m_bInnerChanging = true;
				string sT = "";
				object oV = null;
				for (int i = 0; i < intRows; i++)
				{
					sT = "";
					oV = null;
					if (hasTextField)
					{
						sT = getTxt(ZNListData.Rows[i][sTextField]);
					}
					if (hasValueField)
					{
						oV = ZNListData.Rows[i][sValueField];
					}
					// Equals compares boxed values, so the argument must have the column's type:
					// an int 5 does not equal a long 5. If several rows match, the last one wins.
					if (oV != null && oV.Equals(value))
					{
						ListBox1.Items.Clear();
						ListBox1.Items.Add(new ListItem(sT, oV));
						ListBox1.SelectedIndex = 0;
						// The guard is set, so this write's TextChanged leaves the single-item
						// list untouched.
						ZNList.Text = sT;
						ResetSize(false);
					}
				}
				m_bInnerChanging = false;
			}
		}


		#region Controls
		private void InitializeComponent()
		{
			this.Panel1 = new System.Windows.Forms.Panel();
			this.Button1 = new System.Windows.Forms.Button();
			this.ZNList = new System.Windows.Forms.TextBox();
			this.ListBox1 = new System.Windows.Forms.ListBox();
			this.Panel1.SuspendLayout();
			this.SuspendLayout();
			this.Panel1.Controls.Add(this.Button1);
			this.Panel1.Controls.Add(this.ZNList);
			this.Panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.Panel1.Location = new System.Drawing.Point(0, 0);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(144, 21);
			this.Panel1.TabIndex = 5;
			this.Button1.BackColor = System.Drawing.SystemColors.Control;
			this.Button1.Dock = System.Windows.Forms.DockStyle.Right;
			this.Button1.Location = new System.Drawing.Point(128, 0);
			this.Button1.Name = "Button1";
			this.Button1.Size = new System.Drawing.Size(16, 21);
			this.Button1.TabIndex = 2;
			this.Button1.Text = "v";
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button1.LostFocus += new System.EventHandler(this.Button1_LostFocus);
			this.ZNList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.ZNList.Location = new System.Drawing.Point(0, 0);
			this.ZNList.Name = "ZNList";
			this.ZNList.Size = new System.Drawing.Size(128, 21);
			this.ZNList.TabIndex = 0;
			this.ZNList.Text = "";
			this.ZNList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ZNList_KeyDown);
			this.ZNList.LostFocus += new System.EventHandler(this.ZNList_LostFocus);
			this.ZNList.TextChanged += new System.EventHandler(this.ZNList_TextChanged);
			this.ListBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
				System.Windows.Forms.AnchorStyles.Right));
			this.ListBox1.ItemHeight = 12;
			this.ListBox1.Location = new System.Drawing.Point(0, 24);
			this.ListBox1.Name = "ListBox1";
			this.ListBox1.Size = new System.Drawing.Size(144, 112);
			this.ListBox1.TabIndex = 4;
			this.ListBox1.Visible = false;
			this.ListBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListBox1_KeyDown);
			this.ListBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ListBox1_MouseUp);
			this.ListBox1.LostFocus += new System.EventHandler(this.ListBox1_LostFocus);
			this.Controls.Add(this.Panel1);
			this.Controls.Add(this.ListBox1);
			this.Name = "ComboBox";
			this.Size = new System.Drawing.Size(144, 21);
			this.Panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		bool hasTextField = false;
		bool hasValueField = false;

		/// <summary>
		/// 总体构造函数
		/// </summary>
		public ComboBox()
		{
			InitializeComponent();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if (ListBox1.Visible)
			{
				ResetSize(false);
			}
			else
			{
				ContextChange();
			}
		}

		private string getTxt(object x)
		{
			if (x != null)
			{
				return x.ToString();
			}
			else
			{
				return "";
			}
		}

		private void ZNList_TextChanged(object sender, System.EventArgs e)
		{
			this.ContextChange();
		}

		private void ZNList_LostFocus(object sender, System.EventArgs e)
		{
			// Keeps the list open when focus has moved into it.
			if (!ListBox1.Focused)
			{
				this.ResetSize(false);
			}
			// Raises the control's own LostFocus only when focus has left all of its inner parts.
			if (!(ListBox1.Focused || Button1.Focused || Panel1.Focused))
			{
				OnLostFocus(e);
			}
		}

		private void ListBox1_LostFocus(object sender, System.EventArgs e)
		{
			this.ResetSize(false);
		}

		private void Button1_LostFocus(object sender, System.EventArgs e)
		{
			if (!ListBox1.Focused)
			{
				this.ResetSize(false);
			}
		}

		private void ZNList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				ListBox1.Focus();
				ContextChange();
			}
		}

		private void ContextChange()
		{
			if (m_bInnerChanging)
			{
				return;
			}
			m_bInnerChanging = true;
			ListBox1.Visible = true;
			ListBox1.Items.Clear();
			// With no data the list stays visible but empty, and ct is not raised.
			if (dt == null)
			{
				m_bInnerChanging = false;
				return;
			}
			int intRows = dt.Rows.Count;
			if (intRows == 0)
			{
				m_bInnerChanging = false;
				return;
			}
			string sT = "";
			object oV = null;
			for (int i = 0; i < intRows; i++)
			{
				sT = "";
				oV = null;
				if (hasTextField)
				{
					sT = getTxt(ZNListData.Rows[i][sTextField]);
				}
				if (hasValueField)
				{
					oV = ZNListData.Rows[i][sValueField];
				}
				// Case-sensitive substring filter: typing "an" keeps "Banana", and empty text
				// keeps every row.
				if (sT.IndexOf(ZNList.Text) >= 0)
					ListBox1.Items.Add(new ListItem(sT, oV));
			}

			//设置选中条目，采用选中现有条目的形式，就不弹出Null原则
			if (ListBox1.Items.Count > 0)
			{
				// Selects an item whose text equals the typed text exactly; with duplicates the
				// last one stays selected.
				for (int i = 0; i < ListBox1.Items.Count; i++)
				{
					if (ListBox1.Items[i].ToString() == ZNList.Text)
					{
						ListBox1.SelectedItem = ListBox1.Items[i];
					}
				}

			}
			else
			{
				ListBox1.SelectedItem = null;
			}

			this.ResetSize(true);
			if (ct != null)
			{
				ct(this, new EventArgs());
			}
			m_bInnerChanging = false;
		}

		private void ListBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)		//按回车键
			{
				if (ListBox1.SelectedItem != null)
				{
					ZNList.Text = ListBox1.SelectedItem.ToString();
				}
				ResetSize(false);
			}
		}

		private void ListBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (ListBox1.SelectedItem != null)
			{
				ZNList.Text = ListBox1.SelectedItem.ToString();
			}
			ResetSize(false);
		}

		private void ResetSize(bool bExpand)
		{
			//操作List的显示与隐藏决定了该控件的大小
			if (!bExpand)
			{
				ListBox1.Visible = false;
				// 21 is the panel's height; the expanded 136 below is the list's top at 24 plus
				// its height of 112.
				this.Size = new Size(this.ZNList.Width + Button1.Width, 21);
			}
			else
			{
				this.Size = new Size(this.ZNList.Width + Button1.Width, 136);
			}
		}
	}

	internal class ListItem
	{
		public string Text = "";
		public object Value;

		public ListItem(string sText, object objValue)
		{
			Text = sText;
			Value = objValue;
		}

		/// <summary>
		/// The list box shows an item by calling ToString, so only Text is displayed and Value
		/// stays hidden.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}
	}
}
