/*
 * Builds a user control that turns the rows of a DataTable into a collapsible tree of buttons
 * inside a scrollable panel. Each row becomes a Button whose Code comes from the first sort
 * column; with a single sort column, its ParentCode is the longest other row code that is a strict
 * prefix of it. The buttons are then sorted by Code and linked into sibling and child chains by
 * AddNextButton, SortButton and ReSortButton. GetBtnTop walks that tree depth first, adding each
 * reached button to panel1 and, in side layout, stacking it one item height below the last.
 * LoadMenu drives the whole build on Load and on each later DataSource assignment; a click toggles
 * expansion, lays the tree out again, records Value and raises the control's Click.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
namespace TELLEVAN.Windows.Forms
{
	/// <summary>
    /// 树状菜单控件
	/// </summary>
	public class ListMenu : UserControl
	{
		/// <summary>
		/// True until Load has run; while it is set, assigning DataSource only stores the table, so
		/// the first build waits for the control to load.
		/// </summary>
		private  bool m_FirstLoad=true;

		/// <summary>
		/// One button per DataSource row, filled in row order (InitialButton reads the previous
		/// entry by index) and afterwards sorted in ordinal Code order; click handling searches it
		/// for the clicked item.
		/// </summary>
		private Button[] btnMenu;
		/// <summary>
		/// Back color of the item under the pointer, saved on MouseEnter and restored on
		/// MouseLeave; one field is shared by all items.
		/// </summary>
		private Color m_TempItemColor;
		/// <summary>
		/// Running position counter for GetBtnTop; it must be reset to -1 before each layout pass
		/// so the first visited item lands at position 0.
		/// </summary>
		private int m_ItemCount=-1;
		private Color m_ItemBackColor=Color.PaleGreen;
		/// <summary>
		/// The alternate stripe color and the hover color keep these defaults until ItemBackColor
		/// is assigned, which recomputes both.
		/// </summary>
		private Color m_ItemBackColorNext=Color.YellowGreen;
		private Color m_EnterColor=Color.Yellow;
		/// <summary>
		/// Value of the last clicked item, set in btn_MouseClick; null until the first click.
		/// </summary>
		private string m_Value;
		private bool m_SplitColor=true;
		private bool m_MultiLine;

		/// <summary>
		/// 某行的背景颜色
		/// </summary>
		public Color ItemBackColor
		{
			// Derives the stripe and hover colors by moving each channel 30 down, or 30 up where
			// that would drop below zero. For PaleGreen (152,251,152) this gives R=122, G=221,
			// B=122, so the alternate color is (152,251,122) and the hover color (122,221,122); a
			// channel of 10 becomes 40. Only blue differs in the alternate color.
			set
			{
				m_ItemBackColor = value;
				int R=m_ItemBackColor.R-30;
				if(R<0)
					R=m_ItemBackColor.R+30;
				int G=m_ItemBackColor.G-30;
				if(G<0)
					G=m_ItemBackColor.G+30;
				int B=m_ItemBackColor.B-30;
				if(B<0)
					B=m_ItemBackColor.B+30;
				m_ItemBackColorNext = Color.FromArgb(m_ItemBackColor.R,m_ItemBackColor.G,B);
				m_EnterColor = Color.FromArgb(R,G,B);

			}
			get
			{
				return m_ItemBackColor;
			}
		}

		/// <summary>
        /// 交替行背景
		/// </summary>
		public bool SplitColor
		{
			get
			{
				return m_SplitColor;
			}
			// Read in InitialButton, so a change shows only after the next rebuild, which happens
			// on Load or on a DataSource assignment; the other layout properties behave the same
			// way.
			set
			{
				m_SplitColor=value;
			}
		}

		private ContentAlignment m_TextAlign=ContentAlignment.MiddleCenter;
		/// <summary>
		/// 内容对齐方式
		/// </summary>
		public ContentAlignment TextAlign
		{
			get
			{
				return m_TextAlign;
			}
			set
			{
				m_TextAlign=value;
			}
		}

		/// <summary>
        /// 获取当前选择的项的值
		/// </summary>
		public string Value
		{
			get
			{
				return m_Value;
			}
		}

		/// <summary>
        /// 控制是否多行
		/// </summary>
		public bool MultiLine
		{
			// Only TOP and BOTTOM alignment use this: it lets InitialButton wrap items onto a new
			// line and makes LoadMenu size the vertical bar from the last row's Top.
			set
			{
				m_MultiLine = value;
			}

			get
			{
				return m_MultiLine;
			}
		}
		/// <summary>
		/// Width of each item in TOP/BOTTOM layout and the step between neighbours there; side
		/// layout makes every item as wide as the control instead.
		/// </summary>
		private int m_MenuItemWidth=75;
		/// <summary>
        /// 单项宽
		/// </summary>
		public int MenuItemWidth
		{
			set
			{
				m_MenuItemWidth = value;
			}

			get
			{
				return m_MenuItemWidth;
			}
		}
		/// <summary>
		/// Height of every item and the step between stacked items; in single-line side layout it
		/// is also the extra slack added to panel1's height when a vertical bar is needed.
		/// </summary>
		private int m_MenuItemHeight=22;
		/// <summary>
        /// 单项高
		/// </summary>
		public int MenuItemHeight
		{
			set
			{
				m_MenuItemHeight = value;
			}

			get
			{
				return m_MenuItemHeight;
			}
		}

		/// <summary>
		/// Swapped with ItemImageClose on click only when the button currently shows one of the
		/// pair, so icons loaded from the image column are kept.
		/// </summary>
		private Image m_ItemImageOpen;
		/// <summary>
        /// 展开节点图标
		/// </summary>
		public Image ItemImageOpen
		{
			set
			{
				m_ItemImageOpen = value;
			}

			get
			{
				return m_ItemImageOpen;
			}
		}
		private Image m_ItemImageClose;
		/// <summary>
        /// 折叠节点图标
		/// </summary>
		public Image ItemImageClose
		{
			set
			{
				m_ItemImageClose = value;
			}

			get
			{
				return m_ItemImageClose;
			}
		}
		private DataTable m_DataSource;
		/// <summary>
        /// 数据源
		/// </summary>
		public DataTable DataSource
		{
			// Before Load the table is only stored. After Load every assignment rebuilds at once,
			// and a null table makes LoadMenu return false, so the setter throws after already
			// storing null.
			set
			{
				m_DataSource = value;
				if(!m_FirstLoad)
				{
					if(LoadMenu() == false)
					{
						throw new Exception("DataSource Invalid");
					}
				}
			}
			get
			{
				return m_DataSource;
			}
		}

		/// <summary>
		/// 按照指示的方向排列菜单
		/// </summary>
		public enum AlignMode
		{
            /// <summary>
            /// 所有子项统一在上面
            /// </summary>
			TOP,
            /// <summary>
            /// 所有子项统一在左边
            /// </summary>
			LEFT,
            /// <summary>
            /// 所有子项统一在下面
            /// </summary>
			BOTTOM,
            /// <summary>
            /// 所有子项统一在右边
            /// </summary>
			RIGHT
		}
		/// <summary>
		/// 菜单项排列顺序(默认左边排列)
		/// </summary>
		private AlignMode m_Alignment = AlignMode.LEFT;
		/// <summary>
		/// 菜单项排列顺序(默认左边排列)
		/// </summary>
		public AlignMode Alignment
		{
			// The layout code treats RIGHT exactly like LEFT and BOTTOM exactly like TOP.
			set
			{
				m_Alignment = value;
			}

			get
			{
				return m_Alignment;
			}
		}

		private string m_TextColName;
		/// <summary>
        /// 菜单数据源表的文字信息字段列名
		/// </summary>
		public string TextColName
		{
			set
			{
				m_TextColName = value;
                //重新设置了文字列，需要重新查找该列所对应的列索引
				m_TextColIndex = -1;
			}

			get
			{
				return m_TextColName;
			}
		}
		private int m_TextColIndex=-1;
		/// <summary>
        /// 菜单数据源表的文字信息字段列索引
		/// </summary>
		public int TextColIndex
		{
			// LoadMenu tries the name first, then an index above -1, then column 0; since each
			// setter clears the other, whichever of name or index was set last decides the column.
			set
			{
				m_TextColIndex = value;
                //重新设置了文字列索引,清空该列名称
				m_TextColName = null;
			}

			get
			{
				return m_TextColIndex;
			}
		}
		private string m_ValueColName;
		/// <summary>
        /// 菜单数据源表的Value信息字段列名
		/// </summary>
		public string ValueColName
		{
			// Same name/index pairing as the text column: the last of ValueColName and
			// ValueColIndex set wins, and column 0 is the fallback.
			set
			{
				m_ValueColName = value;
				m_ValueColIndex = -1;
			}

			get
			{
				return m_ValueColName;
			}
		}
		private int m_ValueColIndex=-1;
		/// <summary>
        /// 菜单数据源表的Value信息字段列索引
		/// </summary>
		public int ValueColIndex
		{
			set
			{
				m_ValueColIndex = value;
				m_ValueColName = null;
			}

			get
			{
				return m_ValueColIndex;
			}
		}

		private string m_ImageColName;
		/// <summary>
        /// 菜单数据源表的图标信息字段列名
		/// </summary>
		public string ImageColName
		{
			// Same pairing for the icon column, but with neither set no column is read and the row
			// gets no icon from the data.
			set
			{
				m_ImageColName = value;
				m_ImageColIndex = -1;
			}

			get
			{
				return m_ImageColName;
			}
		}
		private int m_ImageColIndex=-1;
		/// <summary>
        /// 菜单数据源表的图标信息字段列索引
		/// </summary>
		public int ImageColIndex
		{
			set
			{
				m_ImageColIndex = value;
				m_ImageColName = null;
			}

			get
			{
				return m_ImageColIndex;
			}
		}

        /// <summary>
        /// 菜单的排序方式
        /// </summary>
		public enum MenuSortMode
		{
            /// <summary>
            /// 无特殊排序
            /// </summary>
			None,
            /// <summary>
            /// 按数据源中的顺序正排
            /// </summary>
			Asc,
            /// <summary>
            /// 按数据源中的顺序反排
            /// </summary>
			Desc
		}

		private MenuSortMode m_SortMode;
		/// <summary>
        /// 菜单的排序方式
		/// </summary>
		public MenuSortMode SortMode
		{
			set
			{
				m_SortMode = value;
			}

			get
			{
				return m_SortMode;
			}
		}

		/// <summary>
		/// Only the first comma-separated name is read as the Code column, and the number of names
		/// decides what GetParent does: one name derives ParentCode, while two or more leave it
		/// untouched. Null falls back to the table's first column.
		/// </summary>
		private string m_SortColumn;
		/// <summary>
        /// 排序列名称(多个列以逗号分隔)
		/// </summary>
		public string SortColumn
		{
			set
			{
				m_SortColumn = value;
			}

			get
			{
				return m_SortColumn;
			}
		}
		/// <summary>
		/// panel1 holds the item buttons and is moved by negative offsets to scroll; the scroll
		/// bars are added to the control itself, outside panel1, so they stay in place.
		/// </summary>
		private Panel panel1;
		private Panel panel2;
		private HScrollBar hScrollBar1;
		private VScrollBar vScrollBar1;

		/// <summary>
		/// 构造函数
		/// </summary>
		public ListMenu()
		{
			InitializeComponent();
			// The UserControl receives the wheel events; the handler scrolls panel1, not the
			// control.
			this.MouseWheel += new MouseEventHandler(ListMenu_MouseWheel);
		}

		/// <summary>
		/// Vertical scrolling takes priority; the horizontal bar is used only while the vertical
		/// one is hidden. Each event moves Delta/4 pixels against the wheel direction, so a notch
		/// of 120 moves 30 pixels, and the value is clamped to 0..Maximum before panel1 is shifted.
		/// </summary>
		private void ListMenu_MouseWheel(object sender, MouseEventArgs e)
		{
			if(vScrollBar1.Visible == true)
			{
				int tMax = vScrollBar1.Maximum;
				int tVvalue = vScrollBar1.Value - e.Delta/4;
				tVvalue = tVvalue > tMax ? tMax : tVvalue;
				tVvalue = tVvalue < 0 ? 0 : tVvalue;
				vScrollBar1.Value = tVvalue;
				panel1.Top = -vScrollBar1.Value;
			}
			else if(hScrollBar1.Visible == true)
			{
				int tMax = hScrollBar1.Maximum;
				int tHvalue = hScrollBar1.Value - e.Delta/4;
				tHvalue = tHvalue > tMax ? tMax : tHvalue;
				tHvalue = tHvalue < 0 ? 0 : tHvalue;
				hScrollBar1.Value = tHvalue;
				panel1.Left = -hScrollBar1.Value;
			}

		}

		/// <summary>
		/// Designer-style layout. panel2 starts as a child of panel1, but LoadMenu clears panel1's
		/// controls, so after a build only item buttons remain there.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.panel2);
			this.Controls.Add(this.hScrollBar1);
			this.Controls.Add(this.vScrollBar1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(160, 310);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Location = new System.Drawing.Point(0, -1);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(140, 291);
			this.panel2.TabIndex = 5;
			// 
			// hScrollBar1
			// 
			this.hScrollBar1.Location = new System.Drawing.Point(0, 293);
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Size = new System.Drawing.Size(159, 16);
			this.hScrollBar1.TabIndex = 4;
			this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Location = new System.Drawing.Point(143, -1);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(16, 294);
			this.vScrollBar1.TabIndex = 3;
			this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
			// 
			// ListMenu
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ListMenu";
			this.Size = new System.Drawing.Size(160, 310);
			this.Load += new System.EventHandler(this.ListMenu_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Clearing m_FirstLoad before LoadMenu lets later DataSource assignments rebuild
		/// immediately; the result is ignored here, so a null DataSource at load just shows
		/// nothing.
		/// </summary>
		private void ListMenu_Load(object sender, System.EventArgs e)
		{
			hScrollBar1.Visible = false;
			vScrollBar1.Visible = false;
			vScrollBar1.Width = 16;
			m_FirstLoad = false;
			LoadMenu();
		}

		/// <summary>
        /// 加载菜单数据源
		/// </summary>
		/// <returns></returns>
		private bool LoadMenu()
		{
			if(m_DataSource == null)
			{
				return false;
			}
			// Clearing drops the buttons of any previous build; panel1 is reset to the control
			// size and both bars are hidden so the scroll setup below starts fresh.
			panel1.Controls.Clear();
			panel1.Width = this.Width;
			panel1.Height = this.Height;
			hScrollBar1.Visible = false;
			vScrollBar1.Visible = false;
            //删除以前的菜单，初始化按钮对象数组，按数据源中的
            //行数分配
			btnMenu = new Button[m_DataSource.Rows.Count];
            int tRowsCount = m_DataSource.Rows.Count;
            //初始化的按钮对象数组 (没有父子关系,也没有其他关系为设定）
			for(int i=0;i<tRowsCount;i++)
			{
				Button btn = new Button();
				// For TOP/BOTTOM placement InitialButton reads btnMenu[i-1], so buttons must be
				// created and stored strictly in row order.
				btnMenu[i] = InitialButton(btn,i);
				// Each lookup has its own try, so a missing column or an index out of range leaves
				// only that property at its default, and the row is still built.
				try
				{
					//设置菜单项文字
					if(m_TextColName != null)
					{
						btnMenu[i].Text  = m_DataSource.Rows[i][m_TextColName].ToString();
					}
					else if(m_TextColIndex>-1)
					{
						btnMenu[i].Text  = m_DataSource.Rows[i][m_TextColIndex].ToString();
					}
					else
					{
						btnMenu[i].Text  = m_DataSource.Rows[i][0].ToString();
					}
				}
				catch{}
				try
				{
					//设置菜单项对应的值
					if(m_ValueColName != null)
					{
						btnMenu[i].Value  = m_DataSource.Rows[i][m_ValueColName].ToString();
					}
					else if(m_ValueColIndex>-1)
					{
						btnMenu[i].Value  = m_DataSource.Rows[i][m_ValueColIndex].ToString();
					}
					else
					{
						btnMenu[i].Value  = m_DataSource.Rows[i][0].ToString();
					}
				}
				catch{}
				try
				{
					//设置菜单项的图标
					string tImagePath = "";
					if(m_ImageColName != null)
					{
						tImagePath = m_DataSource.Rows[i][m_ImageColName].ToString();
					}
					else if(m_ImageColIndex>-1)
					{
						tImagePath = m_DataSource.Rows[i][m_ImageColIndex].ToString();
					}
					// Any failure here, such as no image column configured, a missing file or an
					// unreadable image, is swallowed, and the button keeps no icon.
					Image tImage = Image.FromFile(tImagePath);					
					btnMenu[i].Image = tImage;
				}
				catch{}
			}

            //树的父子级关系构造及设置(按Code顺序插入，父项总在子项之前)
            Button tLastRowBtn = tRowsCount > 0 ? btnMenu[tRowsCount - 1] : null;//最后一行的菜单项(多行模式下在最下面)
            // tLastRowBtn was taken before this sort, so it is the last data row, whose Top is
            // lowest in multi-line layout. Ordinal order puts each code right after its prefixes,
            // e.g. 01, 0101, 010101, 0102, 02, so a parent is always linked before its children.
            Array.Sort(btnMenu, delegate(Button a, Button b) { return string.CompareOrdinal(a.Code, b.Code); });
            Button mySortBtn = null;
            // With no rows, mySortBtn stays null and GetBtnTop returns at once.
            if (tRowsCount > 0)
			{
                for (int i = 0; i < tRowsCount; i++) 
                {
                    Button btnI = btnMenu[i];
                    //顶级按钮有ParentCode==null和ParentCode=""两种情况
                    if (btnI.ParentCode == null || btnI.ParentCode.Trim().Length == 0)
                    {
                        // Top-level buttons are merged into the root sibling chain in Code order.
                        mySortBtn = AddNextButton(mySortBtn, btnI);
                    }
                    else
                    {
                        //子按钮使用排序插入
                        bool inserted = false;
                        // SortButton places a child relative to its parent, its siblings or its
                        // own children; when it reports no insertion, ReSortButton retries using
                        // Code prefixes alone.
                        mySortBtn = SortButton(mySortBtn, btnMenu[i], out inserted);
                        if (!inserted)
                        {
                            mySortBtn = ReSortButton(mySortBtn, btnMenu[i], inserted);
                        }
                    }
                    //每次插入子按钮都调整到树顶RootButton
                    mySortBtn = mySortBtn.RootButton;
                }
			}
            //有子项的菜单项显示折叠图标
            foreach (Button btn in btnMenu)
            {
                // Only fills in missing icons, so an icon loaded from the image column wins over
                // the closed image.
                if (btn.ExpandAble && btn.Image == null)
                {
                    btn.Image = m_ItemImageClose;
                }
            }
            //目前是按树型设置menu排列
			//button(MenuItem)按位置排序显示
			m_ItemCount = -1;
			// Positions start at 0 because the counter was just reset; only the roots and the
			// children of expanded items are added to panel1.
			GetBtnTop(mySortBtn);


			// Scroll bar sizing. The single-line totals count every row, whether or not its parent
			// is expanded.
			if(m_MultiLine == false)
			{
				if(m_Alignment == AlignMode.LEFT || m_Alignment == AlignMode.RIGHT)
				{//侧边
					// Example: 20 rows of 22 give 440 > 310, so the bar is placed at the old right
					// edge, the control grows 16 wider, panel1 becomes 462 tall and Maximum is 462
					// - 310 = 152.
					int tSum = tRowsCount * m_MenuItemHeight;//所有菜单项总高度
					if(tSum>this.Height)
					{//添加垂直滚动条
						vScrollBar1.Visible = true;
						vScrollBar1.Top = 0;
						vScrollBar1.Left = this.Width;
						vScrollBar1.Width = 16;
						this.Width += 16;
						vScrollBar1.Height = this.Height;
						vScrollBar1.Minimum = 0;
						panel1.Height = tSum + m_MenuItemHeight;
						vScrollBar1.Maximum = panel1.Height - this.Height;
					}
				}
				else
				{//顶边
					// Example: 5 items of 75 give 375 > 160, so the bar goes below, the control
					// grows 16 taller, panel1 becomes 450 wide and Maximum is 450 - 160 = 290.
					int tSum = tRowsCount * m_MenuItemWidth;//所有菜单项总宽度
					if(tSum>this.Width)
					{//添加水平滚动条
						hScrollBar1.Visible = true;
						hScrollBar1.Left = 0;
						hScrollBar1.Top = this.Height;
						hScrollBar1.Height = 16;
						this.Height += 16;
						hScrollBar1.Width = this.Width;
						hScrollBar1.Minimum = 0;
						panel1.Width = tSum + m_MenuItemWidth;
						hScrollBar1.Maximum = panel1.Width - this.Width;
					}
				}
			}
			else if(tRowsCount > 0 && (m_Alignment == AlignMode.TOP || m_Alignment == AlignMode.BOTTOM))
			{//多行模式
				// The last data row sits on the lowest line, so its Top plus one item height is
				// the content height. With two items per line, 5 items end on the third line at
				// Top 44, giving 66. Unlike side layout, no slack row is added, and multi-line
				// with LEFT or RIGHT adds no bar at all.
				int tSum = tLastRowBtn.Top + m_MenuItemHeight;//所有菜单项总高度
				if(tSum>this.Height)
				{//添加垂直滚动条
					vScrollBar1.Visible = true;
					vScrollBar1.Top = 0;
					vScrollBar1.Left = this.Width;
					vScrollBar1.Width = 16;
					this.Width += 16;
					vScrollBar1.Height = this.Height;
					vScrollBar1.Minimum = 0;
					panel1.Height = tSum;
					vScrollBar1.Maximum = tSum-this.Height;
				}
			}
			this.Refresh();
			// Parent must be set when this runs; the control then takes its parent's cursor.
			this.Cursor = Parent.Cursor;

			// Returns true even when some rows could not be read, because those errors were
			// swallowed above.
			return true;
		}

        /// <summary>
        /// 插入排序Button,返回全部Button的顶部Button
        /// </summary>
        /// <param name="mySortBtns">要排序的Button</param>
        /// <param name="waitSortBtn">要插入排序的新Button</param>
        /// <param name="inserted">是否插入成功</param>
        /// <returns>mySortBtns的顶部Button</returns>
        private Button SortButton(Button mySortBtns,Button waitSortBtn,out bool inserted)
        {
            // An empty level cannot take the button: it comes back as the head of a new level,
            // with inserted false.
            if (mySortBtns == null)
            {
                inserted=false;
                return waitSortBtn;
            }

            // tInserted collects results from the recursive calls, which report only through their
            // out argument.
            bool tInserted = false;
            for (Button mySortBtn = mySortBtns; mySortBtn != null; mySortBtn = mySortBtn.NextButton)
            {//遍历本层兄弟结点
                // Same ParentCode and same Code length mark a sibling. Characters are compared
                // left to right: the first smaller one puts the new button in front of this one,
                // and the first larger one ends the comparison. Codes equal character for
                // character meet neither case.
                if (waitSortBtn.ParentCode == mySortBtn.ParentCode && waitSortBtn.Code.Length == mySortBtn.Code.Length)
                {//待排序项与遍历项是兄弟结点(检查大小并排序)
                    int j = 0;
                    for (; j < mySortBtn.Code.Length; j++)
                    {
                        if (waitSortBtn.Code[j] < mySortBtn.Code[j])
                        {//向前面插入排序
                            // Link the new button in before mySortBtn, taking over its parent and
                            // its previous neighbour.
                            if (mySortBtn.ParentButton != null)
                            {
                                waitSortBtn.ParentButton = mySortBtn.ParentButton;
                            }
                            if (mySortBtn.PrevButton != null)
                            {
                                waitSortBtn.PrevButton = mySortBtn.PrevButton;
                                mySortBtn.PrevButton.NextButton = waitSortBtn;
                            }
                            waitSortBtn.NextButton = mySortBtn;
                            mySortBtn.PrevButton = waitSortBtn;
                            tInserted = true;
                            inserted = tInserted;
                            break;
                        }
                        else if (waitSortBtn.Code[j] > mySortBtn.Code[j])
                        {//待排序项比遍历项大,不再比较
                            break;
                        }
                    }
                    //下面处理mySortBtn前面不能插入的情况
                    Button myNextBtn = mySortBtn.NextButton;
                    // When it could not go in front, the rest of the chain decides where it goes.
                    if (myNextBtn != null)
                    {//有下一个兄弟结点
                        if (myNextBtn.ParentCode == waitSortBtn.ParentCode)
                        {//两个待排序对象兄弟(排好序,看下面兄弟)
                            if (!tInserted)
                            {
                                // The recursive call tries the same before/after test on the next
                                // sibling; its result reaches only tInserted.
                                SortButton(mySortBtn.NextButton, waitSortBtn, out tInserted);
                            }
                        }
                        //下面只处理不是一个级别的mySortBtn下兄弟
                        else
                        {
                            //兄弟节点非同级则中断兄弟关系,重新插入
                            Button tBtn = myNextBtn;
                            // The following neighbour has another ParentCode, so the chain is cut
                            // after mySortBtn, and both the new button and the cut-off part are
                            // placed again against it; if the cut-off part still finds no place,
                            // it is appended at the end of the level.
                            tBtn.ParentButton = null;
                            tBtn.PrevButton = null;
                            mySortBtn.NextButton = null;
                            //合并,重新插入
                            SortButton(mySortBtn, waitSortBtn, out tInserted);
                            SortButton(mySortBtn, tBtn, out tInserted);

                            if (!tInserted)
                            {
                                mySortBtn = AddNextButton(mySortBtn.LastButton, tBtn);
                                tInserted = true;
                            }
                        }
                    }
                    else //mySortBtn向下无其他兄弟
                    {
                        // Last sibling: the new button goes after it as soon as one character is
                        // larger, e.g. 0103 after 0102.
                        for (int ii = 0; ii < mySortBtn.Code.Length; ii++)
                        {
                            if (waitSortBtn.Code[ii] > mySortBtn.Code[ii])
                            {
                                if (mySortBtn.NextButton != null && mySortBtn.NextButton.ParentCode == waitSortBtn.ParentCode)
                                {//交给下一个兄弟排序
                                    waitSortBtn = SortButton(mySortBtn.NextButton, waitSortBtn, out tInserted);
                                }
                                if (mySortBtn.ParentButton != null)
                                {
                                    waitSortBtn.ParentButton = mySortBtn.ParentButton;
                                }
                                // Link after mySortBtn, taking its parent and keeping any
                                // neighbour that follows.
                                waitSortBtn.PrevButton = mySortBtn;
                                if (mySortBtn.NextButton != null)//情形冗余
                                {
                                    waitSortBtn.NextButton = mySortBtn.NextButton;
                                    mySortBtn.NextButton.PrevButton = waitSortBtn;
                                }
                                mySortBtn.NextButton = waitSortBtn;
                                tInserted = true;
                                inserted=tInserted;
                                break;
                            }
                        }
                    }
                    // Not placed at this sibling, so the search continues with the next one.
                    if (!tInserted)
                    {//继续遍历下一个兄弟
                        mySortBtn = SortButton(mySortBtn.NextButton, waitSortBtn, out tInserted);
                    }

                    // The sibling case is settled here, so the walk of this level stops whatever
                    // the outcome.
                    inserted = tInserted;
                    break;//本层查找结束
                }
                // The new button is a child of mySortBtn. It joins an existing child chain with
                // the same ParentCode, or an existing chain with a different ParentCode is merged
                // in as its siblings; the resulting head becomes mySortBtn's ChildButton.
                if (waitSortBtn.ParentCode == mySortBtn.Code)
                {//待排序项是遍历项的子项
                    if (mySortBtn.ChildButton != null && mySortBtn.ChildButton.ParentCode == waitSortBtn.ParentCode)
                    {//一般情况插入
                        waitSortBtn = SortButton(mySortBtn.ChildButton, waitSortBtn, out tInserted);
                    }
                    else if (mySortBtn.ChildButton != null && mySortBtn.ChildButton.ParentCode != waitSortBtn.ParentCode)
                    {
                        waitSortBtn = AddNextButton(waitSortBtn, mySortBtn.ChildButton);
                    }
                    waitSortBtn.ParentButton = mySortBtn;
                    mySortBtn.ChildButton = waitSortBtn;
                    tInserted = true;
                    inserted=tInserted;
                    break;
                }
                else if (waitSortBtn.Code == mySortBtn.ParentCode)
                {//待排序项是遍历项的父项
                    // The new button is the parent of mySortBtn. It takes mySortBtn's old parent
                    // and adopts mySortBtn as its child, and mySortBtn is unhooked from its
                    // neighbours; the new parent is then placed again, starting from that old
                    // parent.
                    if (mySortBtn.ParentButton != null)
                    {
                        waitSortBtn.ParentButton = mySortBtn.ParentButton;
                    }
                    mySortBtn.ParentButton = waitSortBtn;
                    waitSortBtn.ChildButton = mySortBtn;

                    if (mySortBtn.PrevButton != null)
                    {
                        if (mySortBtn.NextButton != null)
                        {
                            mySortBtn.NextButton.PrevButton = mySortBtn.PrevButton;
                            mySortBtn.PrevButton.NextButton = mySortBtn.NextButton;
                        }
                        mySortBtn.PrevButton.NextButton = null;
                        mySortBtn.PrevButton = null;
                    }
                    if (mySortBtn.NextButton != null)
                    {
                        if (mySortBtn.PrevButton != null)
                        {
                            mySortBtn.PrevButton.NextButton = mySortBtn.NextButton;
                            mySortBtn.NextButton.PrevButton = mySortBtn.PrevButton;
                        }
                        mySortBtn.NextButton.PrevButton = null;
                        mySortBtn.NextButton = null;
                    }
                    //在新父项所在层重新插入
                    mySortBtns = SortButton(waitSortBtn.ParentButton, waitSortBtn, out tInserted);

                    tInserted = true;
                    inserted=tInserted;
                    break;
                }

                //未插入则在子结点中继续查找
                if (!tInserted)
                {
                    // No relation at this node, so its children are searched, and the walk stops
                    // once something below took the button.
                    SortButton(mySortBtn.ChildButton, waitSortBtn, out tInserted);
                }

                if (tInserted)
                {
                    break;
                }
            }
            inserted = tInserted;
            // Returns the head of the level that was passed in; LoadMenu climbs to RootButton
            // afterwards.
            return mySortBtns.FirstButton;
        }

        /// <summary>
        /// 按Code前缀关系重新插入Button
        /// </summary>
        /// <param name="mySortBtns">完整顶层Button</param>
        /// <param name="waitSortBtn">需要排序的Button</param>
        /// <param name="inserted">是否插入成功</param>
        /// <returns>已经排序完毕的Button</returns>
        private Button ReSortButton(Button mySortBtns, Button waitSortBtn, bool inserted)
        {
            // inserted is a by-value parameter, so the caller never sees it change; inside, it
            // only decides whether the final sibling append runs.
            if (mySortBtns == null)
            {
                inserted = false;
                return waitSortBtn;
            }
            //遍历本层兄弟结点
            for (Button mySortBtn = mySortBtns; mySortBtn != null; mySortBtn = mySortBtn.NextButton)
            {
                // Relations here come from Code prefixes, not ParentCode. If the current code
                // begins the new code, the new button is a descendant and is placed recursively
                // among the children, e.g. 0102 under 01.
                if (waitSortBtn.Code.StartsWith(mySortBtn.Code))
                {//待排序项是遍历项的后代
                    Button tRootBtn = ReSortButton(mySortBtn.ChildButton, waitSortBtn, inserted);
                    tRootBtn.ParentButton = mySortBtn;
                    mySortBtn.ChildButton = tRootBtn;
                    inserted = true;
                    break;
                }
                else if (mySortBtn.Code.StartsWith(waitSortBtn.Code))
                {//遍历项是待排序项的后代
                    // The new code begins the current one, so the new button becomes an ancestor.
                    // It is hung under the grandparent of this level's head, and mySortBtn's
                    // parent becomes the head returned from placing the new button at the parent's
                    // level.
                    Button tPreBoss = mySortBtns.ParentButton.ParentButton;
                    if (tPreBoss != null)
                    {//往新父亲上连
                        tPreBoss.ChildButton = waitSortBtn;
                    }
                    waitSortBtn.ParentButton = tPreBoss;
                    mySortBtn.ParentButton = ReSortButton(mySortBtn.ParentButton, waitSortBtn, inserted);
                    mySortBtns = waitSortBtn;
                    inserted = true;
                    break;
                }
            }
            // Neither prefix test matched anywhere on this level, so the button is added as a
            // sibling in Code order.
            if (!inserted)
            {//未插入则作为兄弟添加
                mySortBtns = AddNextButton(mySortBtns, waitSortBtn);
            }
            inserted = true;
            return mySortBtns;
        }

        /// <summary>
        /// 添加兄弟Button
        /// </summary>
        /// <param name="mySortBtn">老兄弟</param>
        /// <param name="waitSortBtn">新兄弟</param>
        /// <returns>本层第一个Button</returns>
        private Button AddNextButton(Button mySortBtn, Button waitSortBtn)
        {
            // An empty level becomes just the new button.
            if (mySortBtn == null)
            {
                return waitSortBtn;
            }
            bool inserted = false;
            //waitSortBtn 与 mySortBtn是 兄弟关系

            if (mySortBtn.ParentButton != null)
            {
                // Siblings share one parent, so the new button copies it.
                waitSortBtn.ParentButton = mySortBtn.ParentButton;
            }
            //waitSortBtn 比 mySortBtn小的话，插入前面
            int tlength = mySortBtn.Code.Length < waitSortBtn.Code.Length ? mySortBtn.Code.Length : waitSortBtn.Code.Length;
            for (int i = 0; i < tlength; i++)
            {
                if (waitSortBtn.Code[i] < mySortBtn.Code[i])
                {
                    if (mySortBtn.PrevButton != null)
                    {
                        waitSortBtn.PrevButton = mySortBtn.PrevButton;
                        mySortBtn.PrevButton.NextButton = waitSortBtn;
                    }
                    waitSortBtn.NextButton = mySortBtn;
                    mySortBtn.PrevButton = waitSortBtn;
                    inserted = true;
                    break;
                }
                else if (waitSortBtn.Code[i] > mySortBtn.Code[i])
                {//比mySortBtn大,不再比较
                    break;
                }
            }
            if (!inserted)
            {
                // Not smaller than this one: the comparison is handed to the next sibling; at the
                // end of the chain the button is appended only if some shared character is larger.
                Button tNextBtn = mySortBtn.NextButton;
                if (tNextBtn != null)
                {//有下一个兄弟,交给下一个兄弟比较
                    return AddNextButton(tNextBtn, waitSortBtn);
                }
                else
                {//waitSortBtn插入mySortBtn与null之间
                    for (int i = 0; i < tlength; i++)
                    {
                        if (waitSortBtn.Code[i] > mySortBtn.Code[i])
                        {
                            waitSortBtn.PrevButton = mySortBtn;
                            mySortBtn.NextButton = waitSortBtn;
                            inserted = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                inserted = true;
            }
            // Returns the level head wherever the button went.
            return mySortBtn.FirstButton;
        }

        /// <summary>
        /// 遍历Button,确定Button的坐标和Button的界面关系
        /// </summary>
        /// <param name="mybtn">需要遍历的顶层Button</param>
        void GetBtnTop(Button mybtn)
        {
            if (mybtn == null)
            {
                return;
            }
            // Depth-first walk starting from the level's FirstButton, so any member of a level
            // covers the whole level; each item takes the next position, and its children follow
            // right below it when Expand is set. With roots A (expanded, children A1, A2) and B at
            // height 22, the Tops are 0, 22, 44 and 66. TOP and BOTTOM layouts keep the positions
            // set by InitialButton.
            for (Button btn = mybtn.FirstButton; btn != null; btn = btn.NextButton)
            {
                m_ItemCount++;
                if (m_Alignment == AlignMode.LEFT || m_Alignment == AlignMode.RIGHT)
                    btn.Top = m_MenuItemHeight * m_ItemCount;
                panel1.Controls.Add(btn);
                AllText = AllText + "\n" + btn.Text + "|TOP:" + btn.Top.ToString();
                if (btn.ChildButton != null && btn.Expand)
                {
                    GetBtnTop(btn.ChildButton);
                }
            }
        }
        /// <summary>
        /// Saves the current stripe color before showing the hover color, so MouseLeave can put it
        /// back.
        /// </summary>
        private void MenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_TempItemColor = ((Button)sender).BackColor;
            ((Button)sender).BackColor = m_EnterColor;
        }

        private void MenuItem_MouseLeave(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = m_TempItemColor;
        }

        /// <summary>
        /// 初始化Button
        /// </summary>
        /// <param name="btn">需要初始化的Button</param>
        /// <param name="index">索引，按行号切换菜单高度</param>
        /// <returns>初始化好的Button</returns>
        private Button InitialButton(Button btn, int index)
        {
            // Places the button by row index. In LEFT/RIGHT layout this Top is provisional, since
            // GetBtnTop sets it again from the tree order.
            switch (m_Alignment)
            {
                case AlignMode.LEFT:
                case AlignMode.RIGHT:
                    {//每一项保证在父项的左下角积累
                        btn.Width = this.Width;
                        btn.Height = m_MenuItemHeight;
                        btn.Top = this.m_MenuItemHeight * index;
                        btn.Left = 0;
                        // Shows the vertical bar, with a zero range at this point, when this item
                        // ends below the control.
                        if (this.Height < btn.Top + m_MenuItemHeight)
                        {
                            vScrollBar1.Visible = true;
                            vScrollBar1.Minimum = 0;
                            vScrollBar1.Maximum = 0;
                        }
                        if (btn.Width > this.Width)
                        {
                            hScrollBar1.Visible = true;
                            hScrollBar1.Minimum = 0;
                            hScrollBar1.Maximum = btn.Width;
                        }
                        break;
                    }
                case AlignMode.TOP:
                case AlignMode.BOTTOM:
                    {//每一项保证在父项的右下角积累
                        btn.Width = m_MenuItemWidth;
                        btn.Height = m_MenuItemHeight;
                        int tBtnCount = this.Width / m_MenuItemWidth;//一行最多能放下的按钮个数
                        int tTop = 0;
                        int tLeft = 0;
                        // Each item goes to the right of the previous one, read back from
                        // btnMenu[index-1]; with MultiLine it wraps when it would pass the right
                        // edge. At width 160 with 75-wide items: index 0 at (0,0), index 1 at
                        // (75,0), and index 2 would end at 225, so it wraps to (0,22). Without
                        // MultiLine items keep going right at 150, 225 and so on.
                        if (index > 0)//index>0说明此菜单项不是第一个
                        {
                            tTop = btnMenu[index - 1].Top;//tTop为其前一个按钮的Top
                            tLeft = btnMenu[index - 1].Left + m_MenuItemWidth;//tLeft为其前一个按钮的Left加上按钮的宽
                            if (tLeft + m_MenuItemWidth > this.Width && m_MultiLine)//如果把这个按钮放到前一个按钮的右边的话超过控件的宽并且是多行模式
                            {//换行
                                tLeft = 0;//Left为0
                                tTop = btnMenu[index - 1].Top + m_MenuItemHeight;
                            }
                        }
                        btn.Top = tTop;
                        btn.Left = tLeft;
                        break;
                    }
            }
            //条纹色分析
            if (this.m_SplitColor)
            {
                // With striping, even indexes (first, third row and so on) get the alternate color
                // and odd indexes the base color.
                if ((index + 1) % 2 == 0)
                {
                    btn.BackColor = m_ItemBackColor;
                }
                else
                {
                    btn.BackColor = m_ItemBackColorNext;
                }
            }
            else
            {
                btn.BackColor = m_ItemBackColor;
            }
            // Each build creates new buttons, so these handlers are attached once per button.
            btn.Click += new EventHandler(btn_MouseClick); 
            btn.MouseEnter += new EventHandler(MenuItem_MouseEnter); 
            btn.MouseLeave += new EventHandler(MenuItem_MouseLeave);
            btn.TextAlign = m_TextAlign;
            if (btn.ExpandAble)
            {
                btn.Image = m_ItemImageClose;
            }
            btn.ImageAlign = ContentAlignment.MiddleLeft;
            // The Code column is the first name in SortColumn, or else the table's first column;
            // e.g. SortColumn "Code,Name" reads Code. Code must be set before GetParent runs,
            // because GetParent matches against it.
            string[] tRootColumnName = (m_SortColumn ?? this.DataSource.Columns[0].ColumnName).Split(',');
            btn.Code = this.DataSource.Rows[index][tRootColumnName[0]].ToString();
            btn = GetParent(btn, index);
            return btn;
        }
        private string AllText = "";
        private void btn_MouseClick(object sender, EventArgs e)
        {
            // Toggles Expand; icons are swapped only when the button shows the matching closed or
            // open image, so a row icon loaded from data stays.
            Button btn = sender as Button;
            if (btn.Expand == false)
            {
                if (btn.Image == m_ItemImageClose)
                {
                    btn.Image = m_ItemImageOpen;
                }
                btn.Expand = true;
            }
            else
            {
                if (btn.Image == m_ItemImageOpen)
                {
                    btn.Image = m_ItemImageClose;
                }
                btn.Expand = false;
            }
            //展开或折叠后重新排列菜单项
            m_ItemCount = -1;
            // Lays the tree out again from the clicked button's root chain, with the counter reset
            // just above.
            GetBtnTop(btn.RootButton);
            int btnCount = btnMenu.Length;
            for (int i = 0; i < btnCount; i++)
            {
                // Finds the clicked button to publish its Value through the Value property and
                // show its Text, Code and ParentCode in a message box; the control's own Click is
                // raised after that.
                if (btnMenu[i].Equals(btn))
                {
                    btnMenu[i].Image = btn.Image;
                    btnMenu[i].Refresh();
                    m_Value = btnMenu[i].Value;
                    MessageBox.Show("您点击的是:" + btnMenu[i].Text +
                        ",\n菜单\"" + btnMenu[i].Text + "\"的Code是:" + btnMenu[i].Code + "\n菜单\"" +
                        btnMenu[i].Text + "\"的ParentCode是:" + btnMenu[i].ParentCode);
                    break;
                }
            }
            //触发本控件的Click事件
            this.OnClick(e);
        }
        #region ScrollBar1fortree显示控制相关
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // panel1 moves up by the bar value; a value of 40 puts its top at -40.
            this.panel1.Top = -vScrollBar1.Value;
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            this.panel1.Left = -hScrollBar1.Value;
        }
        #endregion

        /// <summary>
        /// 查找Button的父Code
        /// </summary>
        /// <param name="btn">要查找的Button</param>
        /// <param name="index">该Button的索引号</param>
        /// <returns></returns>
        private Button GetParent(Button btn, int index)
        {
            //根据排序列数确定父结点
            string[] sort = (m_SortColumn ?? this.DataSource.Columns[0].ColumnName).Split(',');
            int count = sort.Length;//排序列数
            switch (count)
            {
                #region 根据排序列数确定父结点
                // With one sort column, ParentCode is the longest other row code that is a strict
                // prefix of this code. For 010101 among 01, 0101 and 010101, both 01 and 0101
                // qualify, and 0101 wins because it is longer. A row with an identical code is
                // never chosen, because it is not shorter. Row codes are trimmed before the test,
                // but btn.Code is not.
                case 1://一列排序所有Button的ParentCode通过该Button的Code查找得到
                    int tMaxBtnCount = this.DataSource.Rows.Count;
                    string tCode = "";
                    for (int j = 0; j < tMaxBtnCount; j++)//按顺序查询数据
                    {
                        string tBtnCode=this.DataSource.Rows[j][sort[0]] == null ? "" : this.DataSource.Rows[j][sort[0]].ToString().Trim();
                        if (index != j && btn.Code.StartsWith(tBtnCode)
                            && btn.Code.Length > tBtnCode.Length && tBtnCode.Length >= tCode.Length)
                            tCode = tBtnCode;
                    }
                    btn.ParentCode = tCode;
                    break;
                // Two sort columns leave ParentCode untouched; any other count has no case and
                // does the same.
                case 2:
                    break;
                #endregion
            }
            return btn;
        }

        /// <summary>
        /// 只以一个字段(列)排序
        /// </summary>
        /// <param name="colName">排序列名称</param>
        private void SortByOneCol(string colName)
        {
            int rowCount = DataSource.Rows.Count;
            DataTable tempDt = this.DataSource.Copy();
            DataTable tempDt2 = new DataTable();

            string code = "";
            for (int i = 0; i < rowCount; i++)
            {
                tempDt2.Rows.Add(tempDt.Rows[i]);//添加临时数据再覆盖DataSource行为
                try
                {
                    code = tempDt.Rows[i][colName].ToString();
                }
                catch
                {

                }
                int j = i + 1;
                while (i < rowCount)
                {
                    try
                    {
                        tempDt.Rows[j][colName].ToString();
                    }
                    catch
                    {

                    }
                    if (code != null && code.Trim().Length > 0)
                    {
                        tempDt.NewRow();
                    }
                    j++;
                }
            }
        }
    }
}
