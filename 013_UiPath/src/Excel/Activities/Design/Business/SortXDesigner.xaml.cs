/*
 * Builds the sort designer's XAML view; the constructor only calls InitializeComponent.
 */
using System.Windows;
using UiPath.Shared.Activities.Design;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class SortXDesigner
    {
        public SortXDesigner()
        {
            InitializeComponent();
        }
    }
}
