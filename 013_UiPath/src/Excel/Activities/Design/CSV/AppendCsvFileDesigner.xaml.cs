/*
 * Code-behind for a XAML activity designer whose constructor only loads its generated markup.
 */
using System.Activities.Presentation.Model;
using System.Windows;

namespace UiPath.Excel.Activities.Design.CSV;

public partial class AppendCsvFileDesigner
{
    public AppendCsvFileDesigner()
    {
        InitializeComponent();
    }
}
