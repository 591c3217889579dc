/*
 * Extends the standard form with a static per-type instance cache, helpers that read fields and
 * properties by name through reflection, optional double buffering, and a load-time pass that
 * hides controls, toolbar buttons and menu items named in three lists. GetInstance returns the
 * cached live form whose type name matches, or creates one by reflection and caches it. The hide
 * lists are read only in Form_Load, so they must be filled before the form is first shown. The
 * constructor and Form_Closed raise and then clear TopMost on the form and its owner, and both do
 * so only when Modal is true.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace TELLEVAN.Windows.Forms
{
	public class Form : System.Windows.Forms.Form
	{
		/// <summary>
		/// Dispose releases this container only when it is non-null; nothing in this class assigns
		/// it.
		/// </summary>
		private System.ComponentModel.Container components = null; 
		private Form opener = null;
		/// <summary>
		/// -1 is the value before any caller assigns an ID.
		/// </summary>
		private int id = -1;
		private bool doubleBuffer = false;
		/// <summary>
		/// Entries are turned into strings with ToString; button entries are matched against
		/// control Name, and toolbar and menu entries against property names of the form.
		/// </summary>
		public ArrayList NotDispalyBtnArray = new ArrayList();//菜单对应的不显示按钮集合
		public ArrayList NotDispalyMenuArray = new ArrayList();//菜单对应的不显示菜单集合
		public ArrayList NotDispalyBarArray = new ArrayList();//菜单对应的不显示工具条按钮集合

        /// <summary>
        /// Static and shared by every subclass; created on the first GetInstance call. GetInstance
        /// adds to it only when it finds no live form with the same type name.
        /// </summary>
        private static ArrayList instance;
		public Form()
		{
			InitializeComponent();
            if (this.Modal == true)//用于控件只能在本窗体中出现
            {
                if (this.Owner != null)
                {
                    this.Owner.TopMost = true;
                }
                this.TopMost = true;
            }
      }

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The Load and Closed handlers are wired here, so Form_Load and Form_Closed run for every
		/// instance, subclasses included.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form_Load);
			this.Closed += new System.EventHandler(Form_Closed);
		}
        /// <summary>
        /// An empty string means the name has not been looked up yet; see AssemblyName.
        /// </summary>
        private string assemblyName="";
       
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
       

		public Form Opener
		{
			get{return opener;}
			set
			{
				opener = value;
			}
		}
		/// <summary>
		/// The setter applies the styles at once through SetDoubleBuffer, so setting false also
		/// clears ResizeRedraw and UserPaint.
		/// </summary>
		public bool DoubleBuffer
		{
			get
			{
				return doubleBuffer;
			}
			set
			{
				doubleBuffer = value;
				SetDoubleBuffer(value);
			}
		}
        /// <summary>
        /// strType is "FullTypeName,AssemblyName". Only the part before the first comma is compared
        /// with FullName, while the whole string is passed to Type.GetType. For example, "A.B,Lib"
        /// matches a cached form whose FullName is "A.B". Null or empty parameters select the
        /// parameterless constructor.
        /// </summary>
        public static Form GetInstance(string strType, object[] parameters)
        {
            if (instance == null)
            {
                instance = new ArrayList();
            }
            Form frm = null;
            foreach (Form temp in instance)
            {
                // Only the first matching entry is examined; both branches break.
                if (temp.GetType().FullName == strType.Split(',')[0])
                {
                    frm = temp;
                    if (temp != null && temp.IsDisposed == false)
                    {
                        break;
                    }
                    else
                    {
                        // The break right after Remove ends the foreach before the modified list
                        // is enumerated again.
                        instance.Remove(temp);
                        break;
                    }
                }
            }
            // If the type string cannot be resolved, Type.GetType returns null and CreateInstance
            // throws. If the created object is not a Form, the as cast leaves null, and null is
            // returned.
            if (frm == null || frm.IsDisposed == true)
            {
                if (parameters == null || parameters.Length == 0)
                    frm = System.Activator.CreateInstance(System.Type.GetType(strType)) as Form;
                else
                    frm = System.Activator.CreateInstance(System.Type.GetType(strType), parameters) as Form;
                // Only an undisposed form goes into the cache.
                if (frm != null && frm.IsDisposed == false)
                {
                    instance.Add(frm);
                }
            }
            return frm;
        }
		/// <summary>
		/// Gives the simple name of the assembly that defines the runtime type, so a subclass
		/// reports its own assembly. The value is computed once and then cached.
		/// </summary>
		public string AssemblyName
		{
            get
            {
                if (assemblyName == null || assemblyName == "")
                {
                    assemblyName = System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Name;
                }
                return assemblyName;
            }
		 }
     
        /// <summary>
        /// Reads a public field, not a property, because it uses GetField with default binding. An
        /// unknown name makes GetField return null, and the next line then throws.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {

            FieldInfo fi = this.GetType().GetField(propertyName);
            return fi.GetValue(this);
        }

        /// <summary>
        /// Writes a public field. The value must be assignable to the field's type, or SetValue
        /// throws.
        /// </summary>
        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            FieldInfo fi = this.GetType().GetField(propertyName);
            fi.SetValue(this, propertyValue);

        }

        /// <summary>
        /// Calls the getter of every property, of any visibility, and compares each result by
        /// reference with the argument. It returns the first matching name, or "" when none
        /// matches.
        /// </summary>
        public string GetPropertyName(object property)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo[] propertyArray = this.GetType().GetProperties(bindingFlags);
            foreach (PropertyInfo pi in propertyArray)
            {
                if (pi.GetValue(this, null) == property)
                {
                    return pi.Name;

                }
            }
            return "";

        }
        /// <summary>
        /// Runs once per Load, so later changes to the three lists do not affect a form that is
        /// already shown.
        /// </summary>
        private void Form_Load(object sender, System.EventArgs e)
		{
            //设置菜单对应的不显示按钮集合
            if (NotDispalyBtnArray.Count > 0)
            {
                for (int index = 0; index < NotDispalyBtnArray.Count; index++)
                {
                    string btnName = NotDispalyBtnArray[index].ToString();
                    // Any control with this Name is hidden, not only buttons.
                    Control ctrl = FindButton(this, btnName);
                    if (ctrl != null)
                    {
                        ctrl.Visible = false;
                    }
                }
            }
            //设置菜单对应的不显示工具条按钮集合
            if (NotDispalyBarArray.Count > 0)
            {
                for (int index = 0; index < NotDispalyBarArray.Count; index++)
                {
                    string btnName = NotDispalyBarArray[index].ToString();
                    // Toolbar buttons and menu items must be exposed as properties of the form to
                    // be found. Plain fields are not searched, and a name that matches nothing is
                    // skipped.
                    System.Windows.Forms.ToolBarButton ctrl = FindProperty(btnName) as System.Windows.Forms.ToolBarButton;
                    if (ctrl != null)
                    {
                        ctrl.Visible = false;
                    }
                }
            }
            //设置菜单对应的不显示菜单集合
            if (NotDispalyMenuArray.Count > 0)
            {
                for (int index = 0; index < NotDispalyMenuArray.Count; index++)
                {
                    string menuName = NotDispalyMenuArray[index].ToString();
                    System.Windows.Forms.MenuItem m = FindProperty(menuName) as System.Windows.Forms.MenuItem;
                    if (m != null)
                    {
                        m.Visible = false;
                    }
                }
            }
            
		}
        #region Form_Closed
        private void Form_Closed(object sender, System.EventArgs e)
        {
            if (this.Modal == true)//用于对控件只能在本窗体中出现的控制
            {
                if (this.Owner != null)
                {
                    this.Owner.TopMost = false;
                }
                this.TopMost = false;
            }
        }
        #endregion
        #region 根据name查找button
        /// <summary>
        /// Searches depth-first: each child is compared and then its subtree is searched before the
        /// next sibling. The first hit is returned. The starting control itself is never compared.
        /// </summary>
        public Control FindButton(Control ctl, string name)
        {
            foreach (Control c in ctl.Controls)
            {
                if (c.Name == name)
                {
                    return c;
                }
                else
                {
                    Control cc = FindButton(c, name);
                    if (cc != null)
                    {
                        return cc;
                    }
                }
            }
            return null;
        }
        #endregion
        #region 根据属性名获取属性
        /// <summary>
        /// Looks up instance or static properties of any visibility, and returns null when no
        /// property has that name.
        /// </summary>
        public object FindProperty(string name)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo pi = this.GetType().GetProperty(name, bindingFlags);
            if (pi != null)
            {
                return pi.GetValue(this, null);
            }
            return null;
        }

        #endregion

		/// <summary>
		/// Applies one flag to all four styles; UpdateStyles makes them take effect.
		/// </summary>
		private void SetDoubleBuffer(bool IsDoubleBuffer)
		{
			this.SetStyle(ControlStyles.ResizeRedraw, IsDoubleBuffer);
			this.SetStyle(ControlStyles.DoubleBuffer, IsDoubleBuffer);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint,IsDoubleBuffer);
			this.SetStyle(ControlStyles.UserPaint, IsDoubleBuffer);
			this.UpdateStyles();
		}

        /// <summary>
        /// Opens the cached form for a fixed type string, assigns its optionItem field, and shows
        /// it as an MDI child. Setting MdiParent requires this form to be an MDI container.
        /// </summary>
        public void TestMethod()
        {
            TELLEVAN.Windows.Forms.Form f = TELLEVAN.Windows.Forms.Form.GetInstance("ZalnoVel_Cost.FeeTotal,ZalnoVel_Cost", null);
            f.SetPropertyValue("optionItem", "1111");
            f.MdiParent = this;
            f.Show();
            f.Activate();
        }
    }
}
