/*
 * Builds and refreshes an XML file that records a Windows Forms form's caption, width and nested
 * controls, holding it in memory as one static XmlDocument. GetInfo finds the form's assembly,
 * makes sure the Assembly and Form elements exist under the root, then hands each top-level
 * control to GetControlInfo. GetControlInfo recurses through child controls and calls AddNode,
 * which inserts a new Control element or updates the one already there. XmlDoc creates the file
 * with an empty root if it is missing and loads it only once, and GetInfo saves the document to
 * FileName after each successful scan.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace TELLEVAN.Windows.Forms
{
	/// <summary>
	/// 提供一些常用的公共方法
	/// </summary>
	public class AllOverCtl
	{
		#region 属性字段定义段

		/// <summary>
		/// 菜单文件保存文件名字
		/// </summary>
		private static string fileName;
		/// <summary>
		/// 菜单文件保存文件名字
		/// </summary>
		public static string FileName
		{
			// Falls back to a fixed default path while unset, so assigning null restores the
			// default on the next read.
			get
			{
				if (fileName == null)
				{
					fileName = @"d:\controlInfo.xml";
				}
				return fileName;
			}
			set { fileName = value; }
		}
		/// <summary>
		/// XPath that matches the root element at any depth; the leading slashes are stripped to
		/// get the element name when a new file is written.
		/// </summary>
		private static string m_strRootPath = "//MultiLanguage"; //根路径

		/// <summary>
		/// 菜单加载到服务器上的XML文档对象保存，只需要加载一次，方便增加和减少节点。
		/// </summary>
		private static XmlDocument xmlDoc;
		/// <summary>
		/// 菜单加载到服务器上的XML文档对象保存，只需要加载一次，方便增加和减少节点。
		/// </summary>
		public static XmlDocument XmlDoc
		{
			get
			{
				//没有加载，就加载一次，后面就直接取值
				if (xmlDoc == null)
				{
					//如果不存在，就创建一个新的
					if (!System.IO.File.Exists(FileName))
					{
						// Both timestamps share this value, so a newly created file has identical
						// CreateTime and UpdateTime.
						string time = DateTime.Now.ToString("yyyy-MM-dd hh:mm");
						XmlTextWriter writer = new XmlTextWriter(FileName, null);
						writer.Formatting = Formatting.Indented;
						writer.Indentation = 4;
						writer.WriteStartDocument();
						writer.WriteStartElement(m_strRootPath.Replace("//", ""));

						writer.WriteStartAttribute("CreateTime", null);
						writer.WriteString(time);
						writer.WriteEndAttribute();

						writer.WriteStartAttribute("UpdateTime", null);
						writer.WriteString(time);
						writer.WriteEndAttribute();

						writer.WriteEndElement();
						writer.WriteEndDocument();
						writer.Flush();
						writer.Close();
					}

					xmlDoc = new XmlDocument();
					// With no resolver, Load does not fetch external DTDs or entities referenced
					// by the file.
					xmlDoc.XmlResolver = null;
					xmlDoc.Load(AllOverCtl.FileName);
				}
				return xmlDoc;
			}
			// Only a null cache triggers loading, so changing FileName later does not reload;
			// assigning null here forces a fresh load on the next read.
			set { xmlDoc = value; }
		}
		#endregion

		/// <summary>
		/// Every member is static, so the class is never instantiated.
		/// </summary>
		private AllOverCtl()
		{
		}

		#region 构造节点，展示到XML文档里面。
		/// <summary>
		/// 生成控制权限的XML文件，生成到文件里面
		/// </summary>
		/// <param name="form">要生成控制权限XML文件的窗口对象</param>
		public static void GetInfo(System.Windows.Forms.Form form)
		{
			try
			{
				string assemblyName = System.Reflection.Assembly.GetAssembly(form.GetType()).GetName().Name;
				// normalize-space trims the stored ID before comparing, so an ID attribute with
				// stray surrounding spaces in the file still matches.
				string path = m_strRootPath + "//Assembly[normalize-space(@ID)='" + assemblyName + "']";

				//如果程序集节点没有，先创建节点
				if (XmlDoc.SelectNodes(path).Count == 0)
				{
					XmlNode nodeAssembly = XmlDoc.CreateElement("Assembly");
					XmlAttribute nodeAttr = XmlDoc.CreateAttribute("ID");
					nodeAttr.Value = assemblyName;
					nodeAssembly.Attributes.Append(nodeAttr);
					// Relies on the root element existing, which the XmlDoc getter guarantees for
					// files it creates itself.
					XmlDoc.SelectSingleNode(m_strRootPath).AppendChild(nodeAssembly);

				}

				//窗体节点的信息
				string id = "txt_" + assemblyName + "_"
					+ form.GetType().FullName.Replace(".", "_") + "_" + form.Name;
				// The form ID joins the prefix, assembly name, full type name with dots turned
				// into underscores, and form name: assembly App, type App.UI.Login, name Login
				// gives txt_App_App_UI_Login_Login.
				string txtZh = form.Text;
				// TextX is written empty only when the element is created and is never overwritten
				// afterwards.
				string txtX = "";
				string width = form.Width.ToString();

				//如果窗体不存在，先创建节点
				XmlNode node = XmlDoc.SelectSingleNode(path + "/Form[normalize-space(@ID)='" + id + "']");
				if (node == null)
				{
					XmlNode nodeForm = XmlDoc.CreateElement("Form");
					XmlAttribute nodeAttrId = XmlDoc.CreateAttribute("ID");
					nodeAttrId.Value = id;
					nodeForm.Attributes.Append(nodeAttrId);

					XmlAttribute nodeAttrZh = XmlDoc.CreateAttribute("TextZh");
					nodeAttrZh.Value = txtZh;
					nodeForm.Attributes.Append(nodeAttrZh);

					XmlAttribute nodeAttrX = XmlDoc.CreateAttribute("TextX");
					nodeAttrX.Value = txtX;
					nodeForm.Attributes.Append(nodeAttrX);

					XmlAttribute nodeAttrWidth = XmlDoc.CreateAttribute("Width");
					nodeAttrWidth.Value = width;
					nodeForm.Attributes.Append(nodeAttrWidth);

					XmlDoc.SelectSingleNode(path).AppendChild(nodeForm);
				}
				else
				{
					// For a form already in the file only TextZh is refreshed, so TextX and Width
					// keep their stored values.
					node.Attributes["TextZh"].Value = txtZh;
				}

				// From here the path points at this form's element, and every control node is
				// added beneath it.
				path = path + "//Form[normalize-space(@ID)='" + id + "']";

				//遍历窗口的控件
				foreach (System.Windows.Forms.Control ctl in form.Controls)
				{
					//不显示的控件，
					string strType = ctl.GetType().Name;
					// Matching uses the type's short name, so any class with one of these names is
					// skipped, whatever its namespace.
					if (strType == "TextBox") continue;
					if (strType == "ComboBox") continue;
					if (strType == "DateTimePicker") continue;
					if (strType == "C1FlexGrid") continue;
					if (strType == ".MdiClient") continue;				//窗体的容器控件
					if (strType == "NumericUpDown") continue;
					// BaseType is only the direct base, so only classes deriving straight from
					// UserControl take the special branch.
					string parentType = ctl.GetType().BaseType.Name;
					// A TabControl or UserControl gets no element of its own; its children hang
					// directly under the form with IDs prefixed by the container's name, e.g.
					// txt_…_Login_tabMain_page1.
					if (strType == "TabControl" || parentType == "UserControl")		//TabControl UserControl特殊处理
					{
						foreach (System.Windows.Forms.Control myctl in ctl.Controls)
						{
							GetControlInfo(myctl, path, id + "_" + ctl.Name);
						}
					}
					else
					{
						GetControlInfo(ctl, path, id);
					}
				}
				//保存一下文件
				XmlDoc.Save(AllOverCtl.FileName);
			}
			catch (Exception ex)
			{
				// Because Save is inside the try, a failure leaves the file unchanged, although
				// in-memory edits made before the error remain in XmlDoc.
				System.Windows.Forms.MessageBox.Show(ex.Source + ":" + ex.Message);
			}
		}

		/// <summary>
		/// 遍历控件，查看控件类型，类似于递归
		/// </summary>
		/// <param name="ctlParent">当前已知控件</param>
		/// <param name="parentPath">父类XML路径</param>
		/// <param name="parentID">父类控件的ID</param>
		private static void GetControlInfo(System.Windows.Forms.Control ctlParent, string parentPath, string parentID)
		{
			if (ctlParent == null)
			{
				return;
			}

			//不显示的控件，
			string strType = ctlParent.GetType().Name;
			if (strType == "TextBox") return;
			if (strType == "ComboBox") return;
			if (strType == "DateTimePicker") return;
			if (strType == "C1FlexGrid") return;
			if (strType == ".MdiClient") return;			//窗体的容器控件
			if (strType == "NumericUpDown") return;

			// Each level appends its name to the parent's ID: a button btnOk inside panel1 on the
			// form above becomes txt_App_App_UI_Login_Login_panel1_btnOk.
			string id = parentID + "_" + ctlParent.Name;
			string newPath = parentPath + "//Control[normalize-space(@ID)='" + id + "']";
			string txtZh = ctlParent.Text;
			string txtX = "";
			string width = ctlParent.Width.ToString();
			string ctlType = ctlParent.GetType().FullName;
			string ctlName = ctlParent.Name;
			string strMemo = "";
			// A ToolBar produces one element per button as siblings under the parent path; the
			// toolbar itself gets no element and its child controls are not visited.
			if (strType == "ToolBar")
			{
				System.Windows.Forms.ToolBar toolbar = ctlParent as System.Windows.Forms.ToolBar;
				int n_count = toolbar.Buttons.Count;
				for (int i = 0; i < n_count; i++)
				{
					System.Windows.Forms.ToolBarButton toolBarButton = toolbar.Buttons[i];

					// Buttons are keyed by position, so a toolbar named tb gives IDs ending _tb_0,
					// _tb_1 and so on; reordering buttons shifts which stored entry each one
					// updates.
					id = parentID + "_" + ctlParent.Name + "_" + i;
					newPath = parentPath + "//Control[normalize-space(@ID)='" + id + "']";
					txtZh = toolBarButton.Text;
					txtX = "";
					width = "";
					ctlType = "System.Windows.Forms.ToolBarButton";
					ctlName = i.ToString();
					string strZhTip = toolBarButton.ToolTipText, strXTip = "";
					strMemo = "";
					// Passes two tooltip strings, filling TipZh from the button's ToolTipText and
					// leaving TipX empty.
					AddNode(parentPath, newPath, id, txtZh, txtX, width, ctlType, ctlName, strMemo, strZhTip, strXTip);
				}
			}
			else
			{
				// The element is added before recursing, because each child's AddNode appends to
				// newPath and needs it to resolve.
				AddNode(parentPath, newPath, id, txtZh, txtX, width, ctlType, ctlName, strMemo);
				foreach (System.Windows.Forms.Control ctlchild in ctlParent.Controls)
				{
					GetControlInfo(ctlchild, newPath, id);
				}
			}
		}

		/// <summary>
		/// 统一加节点到XML文档的内存中
		/// </summary>
		/// <param name="parentPath">父类路径</param>
		/// <param name="newPath">本控件路径</param>
		/// <param name="id">本控件ID</param>
		/// <param name="txtZh">文本描述</param>
		/// <param name="txtX">本加密之后的描述</param>
		/// <param name="width">本控件宽度</param>
		/// <param name="ctlType">本控件基类</param>
		/// <param name="ctlName">控件名称</param>
		/// <param name="strMemo">控件备注</param>
		/// <param name="toolTipText">补充描述为toolTipText[0]中文文本描述，toolTipText[1]密文文本描述</param>
		private static void AddNode(string parentPath, string newPath, string id,
			string txtZh, string txtX, string width,
			string ctlType, string ctlName, string strMemo, params string[] toolTipText)
		{
			// The descendant axis finds the first matching ID anywhere below the parent path, not
			// only among direct children.
			XmlNode checkControlNode = XmlDoc.SelectSingleNode(newPath);
			//如果不存在，就创建一个新的
			if (checkControlNode == null)
			{
				XmlNode node = XmlDoc.CreateElement("Control");
				XmlAttribute nodeAttr = XmlDoc.CreateAttribute("ID");
				nodeAttr.Value = id;
				node.Attributes.Append(nodeAttr);

				XmlAttribute nodeAttrZh = XmlDoc.CreateAttribute("TextZh");
				nodeAttrZh.Value = txtZh;
				node.Attributes.Append(nodeAttrZh);

				XmlAttribute nodeAttrX = XmlDoc.CreateAttribute("TextX");
				nodeAttrX.Value = txtX;
				node.Attributes.Append(nodeAttrX);

				XmlAttribute nodeAttrWidth = XmlDoc.CreateAttribute("Width");
				nodeAttrWidth.Value = width;
				node.Attributes.Append(nodeAttrWidth);

				XmlAttribute nodeAttrType = XmlDoc.CreateAttribute("Type");
				nodeAttrType.Value = ctlType;
				node.Attributes.Append(nodeAttrType);

				XmlAttribute nodeAttrName = XmlDoc.CreateAttribute("Name");
				nodeAttrName.Value = ctlName;
				node.Attributes.Append(nodeAttrName);

				XmlAttribute nodeAttrMemo = XmlDoc.CreateAttribute("Memo");
				nodeAttrMemo.Value = strMemo;
				node.Attributes.Append(nodeAttrMemo);

				// Tooltip attributes are written only when extra arguments are passed, which here
				// happens only for toolbar buttons.
				if (toolTipText != null && toolTipText.Length > 0)
				{
					XmlAttribute nodeAttrZhTip = XmlDoc.CreateAttribute("TipZh");
					nodeAttrZhTip.Value = toolTipText[0];
					node.Attributes.Append(nodeAttrZhTip);
					XmlAttribute nodeAttrXTip = XmlDoc.CreateAttribute("TipX");
					nodeAttrXTip.Value = toolTipText[1];
					node.Attributes.Append(nodeAttrXTip);
				}
				// parentPath must already resolve to an element; callers guarantee this by
				// creating each parent before its children.
				XmlDoc.SelectSingleNode(parentPath).AppendChild(node);
			}
			else
			{
				// An existing element gets TextZh, Width and TipZh refreshed, while TextX, Type,
				// Name, Memo and TipX keep whatever the file holds, so values edited in the file
				// survive a rescan.
				checkControlNode.Attributes["TextZh"].Value = txtZh;
				checkControlNode.Attributes["Width"].Value = width;
				if (toolTipText != null && toolTipText.Length > 0)
				{
					checkControlNode.Attributes["TipZh"].Value = toolTipText[0];
				}
			}
		}
		#endregion
	}
}
