// Stand-in for the commercial themed data grid: the framework's data grid with no theme of its own.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.DataGrid
{
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
