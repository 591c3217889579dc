/*
 * Tests TELLEVAN's Form through OrderForm, which holds a panel with two named buttons, a toolbar
 * button behind a public property and a menu item behind a private one. The tests hide members by
 * name when the form loads, and reuse one live instance per type through GetInstance. They also
 * open a form from a MenuItem's class name and parameters, and find members, buttons and fields by
 * name.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    /// <summary>A form of a calling program: a button inside a panel, a toolbar button and a menu item as properties.</summary>
    public class OrderForm : Form
    {
        public Panel Panel = new Panel();
        public System.Windows.Forms.Button SaveButton = new System.Windows.Forms.Button();
        public System.Windows.Forms.Button OpenButton = new System.Windows.Forms.Button();
        /// <summary>
        /// Remark is a field, not a property, yet GetPropertyValue and SetPropertyValue reach it by
        /// name below.
        /// </summary>
        public string Remark = "";
        private ToolBarButton barDelete = new ToolBarButton("Delete");
        private System.Windows.Forms.MenuItem menuExit = new System.Windows.Forms.MenuItem("Exit");

        /// <summary>
        /// The remark is the only constructor argument, so GetInstance and a MenuItem's parameters
        /// pass it as a one-element array.
        /// </summary>
        public OrderForm(string remark)
        {
            Remark = remark;
            SaveButton.Name = "btnSave";
            OpenButton.Name = "btnOpen";
            Panel.Controls.Add(SaveButton);
            Panel.Controls.Add(OpenButton);
            Controls.Add(Panel);
            ToolBar bar = new ToolBar();
            bar.Buttons.Add(barDelete);
            Controls.Add(bar);
            Menu = new MainMenu(new[] { menuExit });
        }

        public ToolBarButton BarDelete { get { return barDelete; } }
        private System.Windows.Forms.MenuItem MenuExit { get { return menuExit; } }
    }

    public class FormTests
    {
        [Fact]
        public void NamedButtonsBarsAndMenusAreHiddenOnLoad()
        {
            OrderForm form = new OrderForm("");
            // Buttons are listed by their control Name and are found even inside the panel.
            // Toolbar buttons and menu items are listed by the form's property name, including the
            // private MenuExit.
            form.NotDispalyBtnArray.Add("btnSave");
            form.NotDispalyBarArray.Add("BarDelete");
            form.NotDispalyMenuArray.Add("MenuExit");
            form.Show();

            Assert.False(form.SaveButton.Visible);
            Assert.True(form.OpenButton.Visible);
            Assert.False(form.BarDelete.Visible);
            Assert.False(form.Menu.MenuItems[0].Visible);
            form.Close();
        }

        [Fact]
        public void GetInstanceKeepsOneLiveFormPerType()
        {
            // GetInstance takes the text "full type name,assembly name".
            string type = typeof(OrderForm).FullName + "," + typeof(OrderForm).Assembly.GetName().Name;
            Form first = Form.GetInstance(type, new object[] { "first" });
            Assert.Equal("first", first.GetPropertyValue("Remark"));
            // While the first form is alive, GetInstance returns it and ignores the new arguments.
            // After Dispose, a new form is built from "third".
            Assert.Same(first, Form.GetInstance(type, new object[] { "second" }));
            first.Dispose();
            Form third = Form.GetInstance(type, new object[] { "third" });
            Assert.Equal("third", third.GetPropertyValue("Remark"));
            third.Dispose();

            Form main = new Form();
            main.IsMdiContainer = true;
            main.Show();
            // TestMethod opens a ZalnoVel_Cost.FeeTotal as the first MDI child of this container,
            // with optionItem set to "1111".
            main.TestMethod();
            Form fee = (Form)main.MdiChildren[0];
            Assert.Equal("ZalnoVel_Cost.FeeTotal", fee.GetType().FullName);
            Assert.Equal("1111", fee.GetPropertyValue("optionItem"));
            main.Close();
        }

        [Fact]
        public void MenuItemCarriesTheFormItOpens()
        {
            // The type text comes back as ClassName, the window state is stored as an int, and
            // "urgent" comes back through Parameters, which is split on commas into constructor
            // arguments.
            MenuItem item = new MenuItem("7", "0101", "orders", "Orders...", typeof(OrderForm).FullName + "," + typeof(OrderForm).Assembly.GetName().Name, "1", (int)FormWindowState.Maximized, 1, "urgent");
            item.NotDispalyBtnArray.Add("btnSave");

            Form form = Form.GetInstance(item.ClassName, item.Parameters.Split(','));
            // The item's hide list and window state are copied onto the form before Show, because
            // the named buttons are hidden on load.
            form.NotDispalyBtnArray = item.NotDispalyBtnArray;
            form.WindowState = (FormWindowState)item.WindowState;
            form.Show();
            Assert.Equal("Orders...", item.Text);
            Assert.Equal("urgent", form.GetPropertyValue("Remark"));
            Assert.False(((OrderForm)form).SaveButton.Visible);
            form.Dispose();
        }

        [Fact]
        public void MembersAreFoundByName()
        {
            OrderForm form = new OrderForm("");
            form.SetPropertyValue("Remark", "urgent");

            Assert.Equal("urgent", form.GetPropertyValue("Remark"));
            // GetPropertyName and FindProperty map between a member object and the name of the
            // property that holds it.
            Assert.Equal("BarDelete", form.GetPropertyName(form.BarDelete));
            Assert.Same(form.BarDelete, form.FindProperty("BarDelete"));
            Assert.Same(form.SaveButton, form.FindButton(form, "btnSave"));
            // FindButton searches nested controls (SaveButton sits in the panel) and returns null
            // when no button has that name.
            Assert.Null(form.FindButton(form, "btnNone"));
            Assert.Equal("TELLEVAN.Windows.Forms.Tests", form.AssemblyName);
            form.DoubleBuffer = true;
            // ControlStyles.DoubleBuffer is read through the protected GetStyle, which shows the
            // setter turned that style on.
            Assert.Equal(true, typeof(Control).GetMethod("GetStyle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { ControlStyles.DoubleBuffer }));
        }
    }
}
