/*
 * Menu items at each level form a doubly linked list through PrevButton and NextButton, and each
 * item holds ChildButton and ParentButton links to the level below and above. FirstButton and
 * LastButton walk the sibling links, and RootButton climbs level by level. Expand stores a flag
 * and changes Visible down the child chains.
 */
using System;

namespace TELLEVAN.Windows.Forms
{
	/// <summary>
	/// ListMenu的菜单项，按Code前缀关系与兄弟、父、子菜单项相连
	/// </summary>
	public class Button : System.Windows.Forms.Button
	{
		public string Value;
		public string Code = "";
		public string ParentCode;
		public Button NextButton;
		public Button PrevButton;
		public Button ChildButton;
		public Button ParentButton;
		/// <summary>
		/// Each item keeps its own flag, so collapsing a parent and expanding it again restores the
		/// grandchildren as they were.
		/// </summary>
		private bool m_Expand = false;

		/// <summary>
		/// 本层第一个兄弟
		/// </summary>
		public Button FirstButton
		{
			get
			{
				Button btn = this;
				while (btn.PrevButton != null)
				{
					btn = btn.PrevButton;
				}
				return btn;
			}
		}

		/// <summary>
		/// 本层最后一个兄弟
		/// </summary>
		public Button LastButton
		{
			get
			{
				Button btn = this;
				while (btn.NextButton != null)
				{
					btn = btn.NextButton;
				}
				return btn;
			}
		}

		/// <summary>
		/// 整棵树顶层的第一个Button
		/// </summary>
		public Button RootButton
		{
			get
			{
				Button btn = this.FirstButton;
				while (btn.ParentButton != null)
				{
					// Moves to the first sibling of each parent, so the walk ends on the first
					// item of the top level.
					btn = btn.ParentButton.FirstButton;
				}
				return btn;
			}
		}

		/// <summary>
		/// 是否有子菜单项
		/// </summary>
		public bool ExpandAble
		{
			get { return ChildButton != null; }
		}

		/// <summary>
		/// 展开时显示直接子菜单项，折叠时隐藏所有下级菜单项
		/// </summary>
		public bool Expand
		{
			get { return m_Expand; }
			set
			{
				m_Expand = value;
				ShowChildren(value);
			}
		}

		private void ShowChildren(bool show)
		{
			for (Button btn = ChildButton; btn != null; btn = btn.NextButton)
			{
				btn.Visible = show;
				// A child's subtree is shown only if the parent is showing and the child itself is
				// expanded, so hiding reaches every depth.
				btn.ShowChildren(show && btn.m_Expand);
			}
		}
	}
}
