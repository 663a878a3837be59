/*
 * Designer code-behind that only loads its XAML markup on construction.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;

namespace UiPath.Excel.Activities.Design
{
    public partial class InvokeVBADesigner
    {
        public InvokeVBADesigner()
        {
            InitializeComponent();
        }
    }
}
