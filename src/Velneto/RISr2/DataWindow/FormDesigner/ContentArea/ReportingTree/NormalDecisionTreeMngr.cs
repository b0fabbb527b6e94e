using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.DataWindow.FormDesigner.ContentArea.ReportingTree
{
    /// <summary>
    /// Builds the decision tree of normals for the study codes from the NormalDecisionTree lookup.
    /// A leaf's Tag is the key of the normal to insert; other nodes have no Tag.
    /// </summary>
    public class NormalDecisionTreeMngr : IDisposable
    {
        public TreeView msDecisionTree = new TreeView();
        private NormalDecisionTree mNormals;

        public NormalDecisionTreeMngr()
        {
            msDecisionTree.Dock = DockStyle.Fill;
            msDecisionTree.HideSelection = false;
            msDecisionTree.Name = "msDecisionTree";
        }

        /// <summary>Loads the normals lookup.</summary>
        public void Reports_Load(object sender, EventArgs e)
        {
            mNormals = (NormalDecisionTree)RISDataStore.getInstance().getLookupTable("NORMALDECISIONTREE");
        }

        /// <summary>Replaces the nodes with the trees whose roots carry one of the study codes.</summary>
        public void populateNodes(List<decimal> aStudyCodeKeys)
        {
            msDecisionTree.BeginUpdate();
            msDecisionTree.Nodes.Clear();
            foreach (decimal code in aStudyCodeKeys)
                AddNodes(msDecisionTree.Nodes, "PARENT_NODE_KEY IS NULL AND SPS_CODE_KEY = " + code);
            msDecisionTree.EndUpdate();
        }

        private void AddNodes(TreeNodeCollection aNodes, string aFilter)
        {
            foreach (NormalDecisionTree.NORMAL_NODERow row in mNormals.NORMAL_NODE.Select(aFilter))
            {
                TreeNode node = aNodes.Add(row.NORMAL_NODE_KEY.ToString(), row.NAME);
                if (!row.IsAUTO_TEXT_KEYNull())
                    node.Tag = row.AUTO_TEXT_KEY.ToString();
                AddNodes(node.Nodes, "PARENT_NODE_KEY = " + row.NORMAL_NODE_KEY);
            }
        }

        public void Dispose()
        {
            msDecisionTree.Dispose();
        }
    }
}
