/*
 * Code-behind for a XAML designer that loads its markup and then fills the copy options combo box.
 */
using System.Activities.Presentation.Model;
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Business;

public partial class AppendRangeXDesigner
{
    public AppendRangeXDesigner()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which creates CopyOptionsComboBox; the items get
        // descriptions of CopyPasteRangeOptions values.
        CopyOptionsComboBox.SetDescriptions<CopyPasteRangeOptions>();
    }
}
