/*
 * Code-behind for a XAML designer; its constructor only loads the markup.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Excel.Activities.Design.Business;

public partial class AutoFitXDesigner
{
    public AutoFitXDesigner()
    {
        InitializeComponent();
    }
}
