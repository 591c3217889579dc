/*
 * Menu item that carries public data fields: identifiers, a class name, window state, a type code,
 * a comma-joined parameter string, the same three hide lists as the form, and an untyped ExtData
 * slot.
 */
using System;
using System.Collections;

namespace TELLEVAN.Windows.Forms
{
	public class MenuItem : System.Windows.Forms.MenuItem
	{
		public string ID="0";
		public string Code="";
		public string Name="";
		public string ClassName="";
		public string Parameters="";
		public string IsChild="0";
		public int WindowState;
		public int Type=1;
		//不显示按钮集合
		public ArrayList NotDispalyBtnArray = new ArrayList();//菜单对应的不显示按钮集合
		public ArrayList NotDispalyMenuArray = new ArrayList();//菜单对应的不显示菜单集合
		public ArrayList NotDispalyBarArray = new ArrayList();//菜单对应的不显示工具条按钮集合
		public object ExtData;
		
		public MenuItem():base()
		{
		}

		public MenuItem( string text ):base( text )
		{
		}

		public MenuItem(
			string id,string code,string name,string text,string className,
			string isChild,int state,int type,
			params string[] parameters
			)
		{
			ID = id;
			Code = code;
			Name = name;
			this.Text = text;
			ClassName = className; 
			IsChild = isChild;
			WindowState = state; 
			Type = type;
			// For example, parameters "a" and "b" become "a,b", and no parameters give "".
			Parameters = string.Join(",", parameters);
		}
	}
}
