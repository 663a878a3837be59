/*
 * Designer code-behind that loads its XAML-defined layout on construction.
 */
using System.Windows;
using Microsoft.Win32;

namespace UiPath.Core.Activities.Design
{
    public partial class CloseWindowDesigner
    {
        public CloseWindowDesigner()
        {
            InitializeComponent();
        }
    }
}
