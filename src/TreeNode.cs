/*
 * Extends the tree node with string fields for row values, and reads any public property,
 * inherited ones included, by name through reflection.
 */
using System;

namespace TELLEVAN.Windows.Forms
{
	/// <summary>
	/// TreeView的节点，带有数据源中对应行的各列值
	/// </summary>
	public class TreeNode : System.Windows.Forms.TreeNode
	{
		public string NodeID { get; set; }
		public string ParentNodeID { get; set; }
		public string NodeType { get; set; }
		public string NodeData { get; set; }
		public string NodeMemo { get; set; }
		public string NodeIndex { get; set; }
		public string NodeSerial { get; set; }

		/// <summary>
		/// 按属性名(如NodeID、NodeData、Text)取节点的属性值
		/// </summary>
		public string GetPropertyValue(string propertyName)
		{
			// An unknown name makes GetProperty return null and the call throw, while a null value
			// becomes an empty string.
			return Convert.ToString(this.GetType().GetProperty(propertyName).GetValue(this, null));
		}
	}
}
