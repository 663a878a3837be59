/*
 * Code-behind for the VLookupX designer view; its constructor only loads the layout defined in
 * XAML through InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class VLookupXDesigner
    {
        public VLookupXDesigner()
        {
            InitializeComponent();
        }
    }
}
