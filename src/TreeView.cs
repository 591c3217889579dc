/*
 * Builds a tree from a DataTable in which each row is one node, linked to its parent by
 * configurable ID columns, and propagates check-box changes. Setting DataSource clears the nodes
 * and calls TreeView_PreRender, which records which optional columns exist and calls FillTreeView.
 * FillTreeView marks root rows in a helper column it adds to the table, adds the roots as
 * top-level nodes, and builds each subtree through FillChildNode by parent ID. The column-name
 * properties are read only during that build, so set them before DataSource. AfterCheck
 * propagation follows SelectedMode, and m_OnAffect stops the handler from reacting to check
 * changes the code makes itself.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace TELLEVAN.Windows.Forms
{
	public class TreeView : System.Windows.Forms.TreeView
	{
		protected string errMessage = null;
        private DataTable dt;	   //数据源
		#region 属性
        /// <summary>
        /// Read only in TreeView_AfterCheck to choose how a check change spreads.
        /// </summary>
        private NodeSelectedMode selectedMode;

        /// <summary>
        /// The default sorts siblings by parent ID. When the named column is absent, rows come back
        /// in table order.
        /// </summary>
        string sort = "ParentNodeID";//排序列
        private string nodeTypeColName = "NodeType";
        private string nodeDataColName = "NodeData";
        private string nodeSerialColName = "NodeSerial";
        private string nodeIndexColName = "NodeIndex";
        private string nodeMemoColName = "NodeMemo";
        private string parentNodeIDColName = "ParentNodeID";
        private string nodeIDColName = "NodeID";
        private string nodeTextColName = "NodeText";
        /// <summary>
        /// Recomputed from the current table on every DataSource assignment and read by both fill
        /// methods. NodeID and NodeText are instead checked against the table directly.
        /// </summary>
        private bool hasNodeData;    //是否含有被指定为节点数据的属性
        private bool hasNodeType;
        private bool hasNodeSerial;
        private bool hasNodeIndex;
        private bool hasNodeMemo;
        private bool hasParentNodeID;
        /// <summary>
        /// BeginUpdate and EndUpdate keep the control from repainting during the rebuild. Assigning
        /// null clears the nodes and leaves the tree empty. A non-null table gains the helper
        /// column _HDColumn_IsRoot.
        /// </summary>
        public DataTable DataSource
        {
            get
            {
                return this.dt;
            }
            set
            {
                this.BeginUpdate();
                this.Nodes.Clear();
                this.dt = value;
                this.TreeView_PreRender();
                this.EndUpdate();
            }
        }

        public string SortColName
        {
            get
            {
                return sort;
            }
            set
            {
                // Null and "" are both stored as "", which matches no column, so sorting is off.
                sort = (((value != null) && (value != ""))) ? value : "";
            }
        }

        public string NodeTypeColName
        {
            get
            {
               return nodeTypeColName; 
            }
            set
            {
                nodeTypeColName = value;
            }
        }

        public string NodeDataColName
        {
            get
            {
                return nodeDataColName;
            }
            set
            {
                nodeDataColName = value;
            }
        }

        public string NodeSerialColName
        {
            get
            {
                return nodeSerialColName;
            }
            set
            {
                nodeSerialColName = value;
            }
        }

        public string NodeIndexColName
        {
            get
            {
                return nodeIndexColName;
            }
            set
            {
                nodeIndexColName = value;
            }
        }

        public string NodeMemoColName
        {
            get
            {
                return nodeMemoColName;
            }
            set
            {
                nodeMemoColName = value;
            }
        }

        public string ParentNodeIDColName
        {
            get
            {
                return parentNodeIDColName;
            }
            set
            {
                parentNodeIDColName = value;
            }
        }

        public string NodeIDColName
        {
            get
            {
                return nodeIDColName;
            }
            set
            {
                nodeIDColName = value;
            }
        }

        public string NodeTextColName
        {
            get
            {
                return nodeTextColName;
            }
            set
            {
                nodeTextColName = value;
            }
        }

        public NodeSelectedMode SelectedMode
        {
            get
            {
                return this.selectedMode;
            }
            set
            {
                this.selectedMode = value;
            }
        }
        /// <summary>
        /// The getter returns null when nothing is selected. The setter searches depth-first,
        /// checking each top-level node before its subtree. If no node matches, the selection is
        /// unchanged.
        /// </summary>
        public string SelectedNodeID
        {
            get
            {
                return this.SelectedNode == null ? null : ((TreeNode)this.SelectedNode).NodeID;
            }
            set
            {
                foreach (TreeNode n in this.Nodes)
                {
                    if (n.NodeID == value)
                    {
                        this.SelectedNode = n;
                        return;
                    }

                    if (this.SetSelectedNode(n, value))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first match, so every caller up the recursion stops searching.
        /// </summary>
        private bool SetSelectedNode(TreeNode node, string strNodeID)
        {
          

            foreach (TreeNode n in node.Nodes)
            {
                if (n.NodeID == strNodeID)
                {
                    this.SelectedNode = n;

                    return true;
                }

                if (this.SetSelectedNode(n, strNodeID))
                {
                    return true;
                }
            }

            return false;
        }

		#endregion

        public TreeView()
        {
            this.errMessage = string.Empty;
         

            this.KeyDown += new KeyEventHandler(TreeView_KeyDown);
            this.AfterCheck += new TreeViewEventHandler(TreeView_AfterCheck);

        }

        /// <summary>
        /// Enter toggles the selected node between expanded and collapsed, then raises AfterSelect
        /// by hand so listeners react as if the node had just been selected.
        /// </summary>
        private void TreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && this.SelectedNode != null)
            {
                if (!this.SelectedNode.IsExpanded)
                {
                    this.SelectedNode.Expand();
                }
                else
                {
                    this.SelectedNode.Collapse();
                }

                this.OnAfterSelect(new TreeViewEventArgs(this.SelectedNode));
            }
        }

		#region 树上节点关系的表达

        private void TreeView_PreRender()
        {
            if (dt == null)
            {
                return;
            }           

            hasNodeData = dt.Columns.Contains(nodeDataColName);
            hasNodeType = dt.Columns.Contains(nodeTypeColName);
            hasNodeSerial = dt.Columns.Contains(this.NodeSerialColName);
            hasNodeIndex = dt.Columns.Contains(this.NodeIndexColName);
            hasNodeMemo = dt.Columns.Contains(this.NodeMemoColName);
            hasParentNodeID = dt.Columns.Contains(this.ParentNodeIDColName);
           
            // Any exception during filling becomes a single error node with the message instead of
            // propagating. Nodes added before the failure stay in the tree. A missing parent-ID
            // column fails here, for example.
            try
            {
                FillTreeView();
            }
            catch (System.Exception e)
            {
                TreeNode n;
                n = new TreeNode();
                n.Text = "获取树数据出错：" + e.Message + "。";
                this.Nodes.Add(n);
            }

            // The first top-level node is expanded, whether it is the first root or the error
            // node.
            if (Nodes.Count > 0)
            {
                Nodes[0].Expand();
            }

            return;
        }
         
        /// <summary>
        /// Returns without adding nodes for an empty table.
        /// </summary>
        private void FillTreeView()
        {
            if ((dt == null) || (dt.Rows.Count == 0))
            {
                return ;
            }

            //加入一列，用来标识记录是否为根记录
            string rootColName = "_HDColumn_IsRoot";
            // The helper column is added once and stays in the caller's table; its values are
            // rewritten on every build.
            if (!dt.Columns.Contains(rootColName))
            {
                dt.Columns.Add(rootColName, System.Type.GetType("System.Int16"));
            }

            
            DataRow[] drs=null;

            int len = dt.Rows.Count;
            for (int i = 0; i < len; i++)
            {
                dt.Rows[i][rootColName] = 0;
                // A row is a root when its parent ID is null, DBNull or empty, or when no row has
                // that value as its NodeID. For rows (ID 1, parent empty), (2, 1) and (3, 9), rows
                // 1 and 3 are roots and row 2 is a child of 1.
                if (dt.Rows[i][ParentNodeIDColName] == null
                    || object.Equals(dt.Rows[i][ParentNodeIDColName], System.DBNull.Value)
                    || dt.Rows[i][ParentNodeIDColName].ToString() == "")
                {
                    dt.Rows[i][rootColName] = 1;
                    continue;
                }
                // Doubling single quotes keeps the value a valid filter literal; for example, a'b
                // becomes 'a''b'.
                if (dt.Select("[" + this.NodeIDColName + "]='" + dt.Rows[i][this.ParentNodeIDColName].ToString().Replace("'", "''") + "'").Length == 0)
                {
                    dt.Rows[i][rootColName] = 1;
                }
            }

            // Roots are sorted by the sort column only when the table has it.
            if (dt.Columns.Contains(this.SortColName))
            {
                drs = dt.Select(rootColName + "=1", this.SortColName);
            }
            else
            {
                drs = dt.Select(rootColName + "=1");
            }
            
            len = drs.Length;
            for (int i = 0; i < len; i++)
            {
                TreeNode n = new TreeNode();
                // A DBNull value in any copied column becomes "".
                if (dt.Columns.Contains(this.NodeIDColName))
                {
                    n.NodeID = drs[i][this.NodeIDColName] is System.DBNull ? "" : drs[i][this.NodeIDColName].ToString();
                }

                if (dt.Columns.Contains(this.NodeTextColName))
                {
                    n.Text = drs[i][this.NodeTextColName] is System.DBNull ? "" : drs[i][this.NodeTextColName].ToString();
                }

                if (hasNodeType)
                {
                    n.NodeType = drs[i][this.NodeTypeColName] is System.DBNull ? "" : drs[i][this.NodeTypeColName].ToString();
                }
                if (hasNodeData)
                {
                    n.NodeData = drs[i][this.NodeDataColName] is System.DBNull ? "" : drs[i][this.NodeDataColName].ToString();
                }
                if (hasNodeMemo)
                {
                    n.NodeMemo = drs[i][this.NodeMemoColName] is System.DBNull ? "" : drs[i][this.NodeMemoColName].ToString();
                }
                if (hasNodeIndex)
                {
                    n.NodeIndex = drs[i][this.NodeIndexColName] is System.DBNull ? "" : drs[i][this.NodeIndexColName].ToString();
                }
                if (hasNodeSerial)
                {
                    n.NodeSerial = drs[i][this.NodeSerialColName] is System.DBNull ? "" : drs[i][this.NodeSerialColName].ToString();
                }
                if (hasParentNodeID)
                {
                    n.ParentNodeID = drs[i][this.ParentNodeIDColName] is System.DBNull ? "" : drs[i][this.ParentNodeIDColName].ToString();
                }

                this.Nodes.Add(n);

                // Each root's whole subtree is built before the next root is added.
                FillChildNode(n);
            }
        }
        
        /// <summary>
        /// Finds the rows whose parent ID equals this node's NodeID. A string parent column gets a
        /// quoted, escaped literal. Any other column type gets the ID inserted unquoted, so it is
        /// compared as that type; for example, ID 7 produces [ParentNodeID]=7.
        /// </summary>
        private void FillChildNode(TreeNode parentNode)
        {
            DataRow[] drs = null;            
            if (this.dt.Columns[this.ParentNodeIDColName].DataType == typeof(string))
            {
                string quotedID = (parentNode.NodeID ?? "").Replace("'", "''");
                if (dt.Columns.Contains(this.SortColName))
                {
                    drs = dt.Select("[" + this.ParentNodeIDColName + "]='" + quotedID + "'", this.SortColName);
                }
                else
                {
                    drs = dt.Select("[" + this.ParentNodeIDColName + "]='" + quotedID + "'");
                }
            }
            else
            {
                if (dt.Columns.Contains(this.SortColName))
                {
                    drs = dt.Select("[" + this.ParentNodeIDColName + "]=" + parentNode.NodeID, this.SortColName);
                }
                else
                {
                    drs = dt.Select("[" + this.ParentNodeIDColName + "]=" + parentNode.NodeID);
                }
            }

            int len = drs.Length;
            for (int i = 0; i < len; i++)
            {
                TreeNode n = new TreeNode();
                if (dt.Columns.Contains(this.NodeIDColName))
                {
                    n.NodeID = drs[i][this.NodeIDColName] is System.DBNull ? "" : drs[i][this.NodeIDColName].ToString();
                }

                if (dt.Columns.Contains(this.NodeTextColName))
                {
                    n.Text = drs[i][this.NodeTextColName] is System.DBNull ? "" : drs[i][this.NodeTextColName].ToString();
                }

                if (hasNodeType)
                {
                    n.NodeType = drs[i][this.NodeTypeColName] is System.DBNull ? "" : drs[i][this.NodeTypeColName].ToString();
                }
                if (hasNodeData)
                {
                    n.NodeData = drs[i][this.NodeDataColName] is System.DBNull ? "" : drs[i][this.NodeDataColName].ToString();
                }
                if (hasNodeMemo)
                {
                    n.NodeMemo = drs[i][this.NodeMemoColName] is System.DBNull ? "" : drs[i][this.NodeMemoColName].ToString();
                }
                if (hasNodeIndex)
                {
                    n.NodeIndex = drs[i][this.NodeIndexColName] is System.DBNull ? "" : drs[i][this.NodeIndexColName].ToString();
                }
                if (hasNodeSerial)
                {
                    n.NodeSerial = drs[i][this.NodeSerialColName] is System.DBNull ? "" : drs[i][this.NodeSerialColName].ToString();
                }
                if (hasParentNodeID)
                {
                    n.ParentNodeID = drs[i][this.ParentNodeIDColName] is System.DBNull ? "" : drs[i][this.ParentNodeIDColName].ToString();
                }

                // The child is attached before recursing, so its own children hang under it.
                parentNode.Nodes.Add(n);

                FillChildNode(n);
            }
        }
		#endregion

		#region GetCheckedNodes、SetCheckedNodes
        /// <summary>
        /// Joins, in depth-first order, the named property value of every checked node. The sep
        /// string is added only between values. Nodes whose value is "" are skipped. For example,
        /// checked A with checked child B and unchecked child C gives "A,B" when sep is ",".
        /// </summary>
        public string GetCheckedNodes(string sep, string propertyName)
        {
            string values = "";
            string v;
            foreach (TreeNode n in this.Nodes)
            {
                v = GetNode(n, sep, propertyName, true);
                if (v != "")
                {
                    if (values != "")
                    {
                        values += sep;
                    }

                    values += v;
                }

            }
            return values;
        }
 
        /// <summary>
        /// Like the overload above, but collects nodes whose Checked equals status, so false
        /// gathers unchecked nodes.
        /// </summary>
        public string GetCheckedNodes(string sep, string propertyName, bool status)
        {
            string values = "";
            string v;
            foreach (TreeNode n in this.Nodes)
            {
                v = GetNode(n, sep, propertyName, status);
                if (v != "")
                {
                    if (values != "")
                    {
                        values += sep;
                    }

                    values += v;
                }

            }
            return values;
        }

        /// <summary>
        /// The node's own value comes first when its Checked equals status, followed by its
        /// descendants' values.
        /// </summary>
        private string GetNode(TreeNode node, string sep, string propertyName, bool status)
        {
            string values = "";
            if (node.Checked == status)
            {
                values = node.GetPropertyValue(propertyName);
            }

            string v;
            foreach (TreeNode n in node.Nodes)
            {
                v = GetNode(n, sep, propertyName, status);
                if (v != "")
                {
                    if (values != "")
                    {
                        values += sep;
                    }

                    values += v;
                }
            }

            return values;
        }

        /// <summary>
        /// True while the code itself is changing check states, so the AfterCheck events those
        /// changes raise return at once.
        /// </summary>
        private bool m_OnAffect = false;
        /// <summary>
        /// sep is split into characters, so each character is a separator; for example, ";," splits
        /// on either. Each value is searched through the whole tree. Matching nodes are checked,
        /// and nodes that match nothing keep their state.
        /// </summary>
        public void SetCheckedNodes(string values, string sep, string propertyName)
        {
            m_OnAffect = true;

            string[] vs = values.Split(sep.ToCharArray());
            int len = vs.Length;
            for (int i = 0; i < len; i++)
            {
                foreach (TreeNode n in this.Nodes)
                {
                    SetNode(n, vs[i], propertyName, true);
                }
            }

            m_OnAffect = false;
        }

        public void SetCheckedNodes(string values, string sep, string propertyName, bool status)
        {
            m_OnAffect = true;

            string[] vs = values.Split(sep.ToCharArray());
            int len = vs.Length;
            for (int i = 0; i < len; i++)
            {
                foreach (TreeNode n in this.Nodes)
                {
                    SetNode(n, vs[i], propertyName, status);
                }
            }

            m_OnAffect = false;
        }
		/// <summary>
		/// When the property name equals NodeIDColName, the search stops below a match, because IDs
		/// are treated as unique. For other properties every matching node in the subtree is set.
		/// </summary>
		private void SetNode(TreeNode node,string propertyValue, string propertyName, bool status)
        {
            string v = node.GetPropertyValue(propertyName);
            if (propertyValue == v)
            {
                node.Checked = status;
                if (propertyName == NodeIDColName)
                {
                    return;
                }
            }

            foreach (TreeNode n in node.Nodes)
            {
                SetNode(n, propertyValue, propertyName, status);
            }
        }

        #region 设置树自动选择效果
        /// <summary>
        /// Sets every descendant, not only direct children.
        /// </summary>
        private void SetCheckChildStatus(TreeNode node, bool status)
        {
            foreach (TreeNode n in node.Nodes)
            {
                n.Checked = status;
                SetCheckChildStatus(n, status);
            }
        }

        /// <summary>
        /// Copies the node's Checked state to each ancestor up to the root. Callers use it only
        /// after a check, so it checks the whole parent chain.
        /// </summary>
        private void SetCheckParentStatus(TreeNode node)
        {
            if (node.Parent == null)
            {
                return;
            }

            node.Parent.Checked = node.Checked;
            node = node.Parent as TreeNode;
            SetCheckParentStatus(node);
        }
		#endregion
		#endregion

        /// <summary>
        /// AffectAll: a check spreads to ancestors and descendants, while an uncheck clears only
        /// descendants. AffectParent: only a check spreads, upward. AffectChildren: both directions
        /// spread downward. OnlyOne: leaves at most the changed node checked. Any other value does
        /// nothing.
        /// </summary>
        private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (m_OnAffect)
            {
                return;
            }

            if (this.selectedMode == NodeSelectedMode.AffectAll)
            {
                m_OnAffect = true;
                if (e.Node.Checked)
                {
                    SetCheckParentStatus((TreeNode)e.Node);
                }
                SetCheckChildStatus((TreeNode)e.Node, e.Node.Checked);
                m_OnAffect = false;
                return;
            }
            else if (this.selectedMode == NodeSelectedMode.AffectParent)
            {
                m_OnAffect = true;
                if (e.Node.Checked)
                {
                    SetCheckParentStatus((TreeNode)e.Node);
                }
                m_OnAffect = false;
                return;
            }
            else if (this.selectedMode == NodeSelectedMode.AffectChildren)
            {
                m_OnAffect = true;
                SetCheckChildStatus((TreeNode)e.Node, e.Node.Checked);
                m_OnAffect = false;
                return;
            }
            else if (this.selectedMode == NodeSelectedMode.OnlyOne)
            {
                m_OnAffect = true;
                bool status = e.Node.Checked;
                foreach (TreeNode n in this.Nodes)
                {
                    n.Checked = false;
                    SetCheckChildStatus( n, false);
                }

                // The clearing loop also unchecked this node, so its own new state is restored
                // here.
                e.Node.Checked = status;
                m_OnAffect = false;
            }
        }
	}
}
