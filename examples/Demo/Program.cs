/*
 * Builds one demo window that places each TELLEVAN.Windows.Forms control (label, numeric text box,
 * combo box, check-box tree and list menu) next to a standard button. The data-bound controls are
 * fed from small in-memory DataTables built in the constructor. Main runs the form, and the
 * button's click handler sets a file name on AllOverCtl and then passes the form to
 * AllOverCtl.GetInfo.
 */
using System;
using System.Data;
using System.Drawing;

namespace Demo
{
	/// <summary>
	/// 示例：一个窗体上使用TELLEVAN.Windows.Forms的各个控件
	/// </summary>
	public class MainForm : TELLEVAN.Windows.Forms.Form
	{
		public MainForm()
		{
			this.Text = "TELLEVAN.Windows.Forms Demo";
			this.ClientSize = new Size(640, 330);

			TELLEVAN.Windows.Forms.Label label = new TELLEVAN.Windows.Forms.Label();
			label.Name = "lblIntro";
			label.Location = new Point(12, 12);
			label.Width = 300;
			label.Text = "TELLEVAN.Windows.Forms: a Label that wraps its long text over as many lines as its width needs.";

			TELLEVAN.Windows.Forms.TextBox amount = new TELLEVAN.Windows.Forms.TextBox();
			amount.Name = "txtAmount";
			amount.Location = new Point(12, 100);
			amount.OnlyNumber = true;
			amount.NumericType = TELLEVAN.Windows.Forms.TextBox.NumericTypes.Decimal;
			// DecimalDigits takes a string, so the digit count is given as text; the default value
			// 12.50 has exactly that many decimals.
			amount.DecimalDigits = "2";
			amount.DefaultValue = "12.50";

			DataTable fruits = new DataTable();
			fruits.Columns.Add("Name");
			fruits.Columns.Add("Id", typeof(int));
			fruits.Rows.Add("Apple", 1);
			fruits.Rows.Add("Apricot", 2);
			fruits.Rows.Add("Banana", 3);
			TELLEVAN.Windows.Forms.ComboBox combo = new TELLEVAN.Windows.Forms.ComboBox();
			combo.Name = "cboFruit";
			combo.Location = new Point(12, 140);
			combo.TextField = "Name";
			combo.ValueField = "Id";
			combo.DataSource = fruits;
			// The value matches the Id column, so 2 picks the Apricot row.
			combo.SelectedValue = 2;

			DataTable nodes = new DataTable();
			nodes.Columns.Add("NodeID");
			nodes.Columns.Add("ParentNodeID");
			nodes.Columns.Add("NodeText");
			// Rows point to their parent through ParentNodeID = NodeID: Company has an empty
			// parent, Sales (2) holds North and South, and Finance has no children.
			nodes.Rows.Add("1", "", "Company");
			nodes.Rows.Add("2", "1", "Sales");
			nodes.Rows.Add("3", "1", "Finance");
			nodes.Rows.Add("4", "2", "North");
			nodes.Rows.Add("5", "2", "South");
			TELLEVAN.Windows.Forms.TreeView tree = new TELLEVAN.Windows.Forms.TreeView();
			tree.Name = "tvwDepartment";
			tree.Location = new Point(330, 12);
			tree.Size = new Size(140, 300);
			tree.CheckBoxes = true;
			tree.SelectedMode = TELLEVAN.Windows.Forms.NodeSelectedMode.AffectAll;
			tree.DataSource = nodes;
			tree.ExpandAll();

			DataTable menus = new DataTable();
			menus.Columns.Add("Code");
			menus.Columns.Add("Name");
			// Each four-digit code starts with a two-digit code, so 0101 and 0102 share File's
			// prefix 01, and Help (03) has no children.
			menus.Rows.Add("01", "File");
			menus.Rows.Add("0101", "Open");
			menus.Rows.Add("0102", "Save");
			menus.Rows.Add("02", "Edit");
			menus.Rows.Add("0201", "Copy");
			menus.Rows.Add("03", "Help");
			TELLEVAN.Windows.Forms.ListMenu menu = new TELLEVAN.Windows.Forms.ListMenu();
			menu.Name = "lmnMain";
			menu.Location = new Point(480, 12);
			menu.Size = new Size(140, 300);
			menu.SortColumn = "Code";
			menu.TextColName = "Name";
			menu.ValueColName = "Code";
			menu.DataSource = menus;

			System.Windows.Forms.Button save = new System.Windows.Forms.Button();
			save.Name = "btnGetInfo";
			save.Location = new Point(12, 290);
			save.Width = 150;
			save.Text = "AllOverCtl.GetInfo";
			save.Click += delegate
			{
				// FileName is set on the class, not on this form, so it is assigned right before
				// the GetInfo call that follows.
				TELLEVAN.Windows.Forms.AllOverCtl.FileName = "controlInfo.xml";
				TELLEVAN.Windows.Forms.AllOverCtl.GetInfo(this);
			};

			this.Controls.AddRange(new System.Windows.Forms.Control[] { label, amount, combo, tree, menu, save });
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for COM-based features such as the
		/// clipboard and drag-and-drop.
		/// </summary>
		[STAThread]
		static void Main()
		{
			System.Windows.Forms.Application.Run(new MainForm());
		}
	}
}
