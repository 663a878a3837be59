/*
 * Builds the sort-column designer's XAML view, then fills the SortOrder combo box with localized
 * SortDirectionType descriptions once that control exists.
 */
using System.Windows;
using Microsoft.Win32;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class SortColumnXDesigner
    {
        public SortColumnXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<SortDirectionType>(SortOrder);
        }
    }
}
