/*
 * Checks that AllOverCtl.GetInfo writes a form's texts into the XML file named by
 * AllOverCtl.FileName. It also checks that a second run over the same form updates that entry
 * instead of adding another. The form holds a button, a panel with a label, a toolbar button with
 * a tooltip and an empty text box.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    public class AllOverCtlTests
    {
        [Fact]
        public void GetInfoWritesTheFormTextsAndUpdatesThem()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            AllOverCtl.FileName = file;
            // XmlDoc is static, so it is cleared here to keep a document from an earlier call out
            // of this test.
            AllOverCtl.XmlDoc = null;
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.Name = "OrderForm";
            form.Text = "订单";
            System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
            ok.Name = "btnOk";
            ok.Text = "确定";
            Panel panel = new Panel();
            panel.Name = "pnl";
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Name = "lbl";
            label.Text = "名称";
            panel.Controls.Add(label);
            ToolBar bar = new ToolBar();
            bar.Name = "bar";
            bar.Buttons.Add(new ToolBarButton("删除"));
            bar.Buttons[0].ToolTipText = "删除记录";
            TextBox box = new TextBox();
            box.Name = "txt";
            form.Controls.AddRange(new Control[] { ok, panel, bar, box });

            // Zero means GetInfo opened no modal message box.
            Assert.Equal(0, UI.AnswerMessageBoxes(delegate { AllOverCtl.GetInfo(form); }));
            form.Text = "订单2";
            ok.Text = "确定2";
            Assert.Equal(0, UI.AnswerMessageBoxes(delegate { AllOverCtl.GetInfo(form); }));

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // The expected ID joins "txt_", the assembly name, the form type's full name with dots
            // as underscores, and the form name. Each child appends "_" and its own name, and a
            // toolbar button appends its index.
            string id = "txt_System.Windows.Forms_System_Windows_Forms_Form_OrderForm";
            XmlNode node = doc.SelectSingleNode("/MultiLanguage/Assembly[@ID='System.Windows.Forms']/Form[@ID='" + id + "']");
            Assert.Equal("订单2", node.Attributes["TextZh"].Value);
            // The four nodes are the button, the panel, its label and the toolbar button, so the
            // text box and the toolbar itself get none.
            Assert.Equal(4, node.SelectNodes(".//Control").Count);
            Assert.Equal("确定2", node.SelectSingleNode("Control[@ID='" + id + "_btnOk']/@TextZh").Value);
            Assert.Equal("名称", node.SelectSingleNode("Control[@ID='" + id + "_pnl']/Control[@ID='" + id + "_pnl_lbl']/@TextZh").Value);
            Assert.Equal("删除记录", node.SelectSingleNode("Control[@ID='" + id + "_bar_0']/@TipZh").Value);
            // A single Form node after two calls shows the second call updated the entry in place.
            Assert.Equal(1, doc.SelectNodes("//Form").Count);
            File.Delete(file);
        }
    }
}
