/*
 * Tests the data-bound TreeView on a table of node IDs with parent IDs, text, data and an index.
 * The tests build the tree with string and with int IDs and order siblings by a sort column. They
 * also select and check nodes by ID, spread a check by SelectedMode, and expand or collapse a node
 * with Enter. Shape prints the tree as text, with children in parentheses.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace TELLEVAN.Windows.Forms.Tests
{
    public class TreeViewTests
    {
        static DataTable Rows(Type idType)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("NodeID", idType);
            dt.Columns.Add("ParentNodeID", idType);
            dt.Columns.Add("NodeText");
            dt.Columns.Add("NodeData");
            dt.Columns.Add("NodeIndex", typeof(int));
            dt.Rows.Add(1, DBNull.Value, "Root", "d1", 1);
            dt.Rows.Add(3, 1, "B", "d3", 1);
            dt.Rows.Add(2, 1, "A", "d2", 2);
            dt.Rows.Add(4, 2, "A1", "d4", 1);
            dt.Rows.Add(5, 3, "B1", "d5", 1);
            // No row has ID 404, so Orphan becomes a top node beside Root.
            dt.Rows.Add(9, 404, "Orphan", "d9", 2);
            return dt;
        }

        static string Shape(TreeNodeCollection nodes)
        {
            string s = "";
            foreach (TreeNode n in nodes)
            {
                s += n.Text + (n.Nodes.Count > 0 ? "(" + Shape(n.Nodes) + ")" : "") + " ";
            }
            return s.Trim();
        }

        [Fact]
        public void DataSourceBuildsTreeThatIsSelectedAndCheckedById()
        {
            TreeView tree = new TreeView();
            tree.CheckBoxes = true;
            tree.DataSource = Rows(typeof(string));

            // Without SortColName, siblings keep row order, so B (row 2) comes before A.
            Assert.Equal("Root(B(B1) A(A1)) Orphan", Shape(tree.Nodes));
            Assert.Null(tree.SelectedNodeID);
            tree.SelectedNodeID = "4";
            Assert.Equal("A1", tree.SelectedNode.Text);
            Assert.Equal("4", tree.SelectedNodeID);

            // Checked nodes are listed in tree order, not the given order, so 5 under B comes
            // before 2.
            tree.SetCheckedNodes("2,5", ",", "NodeID");
            Assert.Equal("5,2", tree.GetCheckedNodes(",", "NodeID"));
            Assert.Equal("d5;d2", tree.GetCheckedNodes(";", "NodeData"));
            Assert.Equal("Root", tree.GetCheckedNodes(",", "Text", false).Split(',')[0]);
        }

        [Fact]
        public void NumericIdsAndSortColumnOrderSiblings()
        {
            TreeView tree = new TreeView();
            // NodeIndex puts Root (1) before Orphan (2) and B (1) before A (2).
            tree.SortColName = "NodeIndex";
            tree.DataSource = Rows(typeof(int));

            Assert.Equal("Root(B(B1) A(A1)) Orphan", Shape(tree.Nodes));
            // Setting DataSource again rebuilds the tree with the new sort: Orphan before Root,
            // and A before B.
            tree.SortColName = "NodeText";
            tree.DataSource = Rows(typeof(int));
            Assert.Equal("Orphan Root(A(A1) B(B1))", Shape(tree.Nodes));
            // ParentNodeID comes back as text even for int IDs.
            Assert.Equal("404", ((TreeNode)tree.Nodes[0]).ParentNodeID);
        }

        [Fact]
        public void SelectedModeSpreadsACheck()
        {
            TreeView tree = new TreeView();
            tree.CheckBoxes = true;
            tree.DataSource = Rows(typeof(string));

            tree.SelectedMode = NodeSelectedMode.AffectAll;
            // AffectAll: checking A also checks its parent Root and its child A1. Unchecking
            // clears A and A1 but leaves Root checked.
            tree.Nodes[0].Nodes[1].Checked = true;
            Assert.Equal("1,2,4", tree.GetCheckedNodes(",", "NodeID"));
            tree.Nodes[0].Nodes[1].Checked = false;
            Assert.Equal("1", tree.GetCheckedNodes(",", "NodeID"));

            tree.SelectedMode = NodeSelectedMode.AffectParent;
            // AffectParent: checking B1 also checks B and Root, and A and A1 stay unchecked.
            tree.Nodes[0].Nodes[0].Nodes[0].Checked = true;
            Assert.Equal("1,3,5", tree.GetCheckedNodes(",", "NodeID"));

            tree.SelectedMode = NodeSelectedMode.AffectChildren;
            // AffectChildren: checking A adds A1, and the earlier checks stay.
            tree.Nodes[0].Nodes[1].Checked = true;
            Assert.Equal("1,3,5,2,4", tree.GetCheckedNodes(",", "NodeID"));

            tree.SelectedMode = NodeSelectedMode.OnlyOne;
            // OnlyOne: checking Orphan clears every other check.
            tree.Nodes[1].Checked = true;
            Assert.Equal("9", tree.GetCheckedNodes(",", "NodeID"));
        }

        [Fact]
        public void EnterExpandsAndCollapsesTheSelectedNode()
        {
            TreeView tree = new TreeView();
            tree.DataSource = Rows(typeof(string));
            System.Windows.Forms.Form form = UI.Show(tree);
            tree.SelectedNodeID = "3";

            // Enter on the selected node B expands it, and a second Enter collapses it.
            UI.Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.True(tree.SelectedNode.IsExpanded);
            UI.Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.False(tree.SelectedNode.IsExpanded);
            form.Close();
        }
    }
}
