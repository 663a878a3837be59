/*
 * Designer for a parent activity whose children are BaseChartModification activities. After
 * loading its layout, it lists the UpdateChartModification values, localized, in the add button's
 * combo box. Each time a value is selected there, it appends the activity returned for that value
 * as a new child.
 */
using System.Windows.Controls;
using System.Windows;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Business.ChartModifications;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class UpdateChartXDesigner : ParentActivityDesignerForAbstractChildren<BaseChartModification>
    {
        public UpdateChartXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<UpdateChartModification>(AddModificationButton.ContentComboBox);
            AddModificationButton.ContentComboBox.SelectionChanged += ModificationOnSelectionChanged;
        }

        private void ModificationOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type pattern skips a cleared selection or a value of any other type, so no child
            // is added in those cases.
            if (AddModificationButton.ContentComboBox.SelectedValue is UpdateChartModification chartModification)
            {
                AddChildActivity(chartModification.GetChartModificationActivity());
            }
        }
    }
}
