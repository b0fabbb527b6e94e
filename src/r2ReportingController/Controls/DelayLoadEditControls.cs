/*
 * Declares two delegate types: one that takes a TreeView and one that takes no arguments; both
 * return nothing.
 */
using System.Windows.Forms;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;

namespace r2ReportingController.Controls
{
    public delegate void TreeVeiwDelegate(TreeView TreeView);
    public delegate void LoadJumpPointsDelegate();
}
