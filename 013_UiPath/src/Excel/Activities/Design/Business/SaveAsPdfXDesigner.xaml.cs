/*
 * Builds the save-as-PDF designer's XAML view; the constructor only calls InitializeComponent and
 * adds no other logic.
 */
using System.Windows;
using Microsoft.Win32;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class SaveAsPdfXDesigner
    {
        public SaveAsPdfXDesigner()
        {
            InitializeComponent();
        }
    }
}
