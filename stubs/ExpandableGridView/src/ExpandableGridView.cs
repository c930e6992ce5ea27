// Stands in for the third-party grid controls (ExpandableGridView.dll): the plug-in only imports these namespaces and
// names the type ExpandableGridView; it calls none of their members.
using System.Windows.Forms;

namespace ExpandableGridView
{
    /// <summary>
    /// 展開できるグリッド（この代替では DataGridView のまま）
    /// </summary>
    public class ExpandableGridView : DataGridView
    {
    }
}

namespace ExpandableGridView.Feature
{
    /// <summary>
    /// グリッドの機能（プラグインは名前空間を取り込むだけで、何も使わない）
    /// </summary>
    public static class GridFeatures
    {
    }
}
