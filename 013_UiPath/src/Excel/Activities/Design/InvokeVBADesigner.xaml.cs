using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Excel.Activities.API.Models;
using UiPath.Excel.Activities.Design.Designers.Excel.ViewModels;

namespace UiPath.Excel.Activities.Design
{
    public partial class InvokeVBADesigner
    {
        /// <summary>
        /// Loads the layout only.
        /// </summary>
        public InvokeVBADesigner()
        {
            InitializeComponent();
        }
    }
}
