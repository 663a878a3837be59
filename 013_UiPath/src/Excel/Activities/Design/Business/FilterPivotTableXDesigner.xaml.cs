/*
 * Designer for the pivot-table filter activity. A button click opens FilterPivotTableXWizard as a
 * modal dialog owned by the main window. The dialog gets this designer's model item to edit.
 */
using System.Activities.Presentation;
using System.Windows;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FilterPivotTableXDesigner : ActivityDesigner
    {
        public FilterPivotTableXDesigner()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The project's expression language is passed on, so the wizard builds its model items
            // in that language.
            var API = ApiRegistration.StudioApiRegistry.GetApi<UiPath.Excel.Activities.Design.ApiRegistration.ProjectPropertiesApiRegistration>();
            var wizard = new FilterPivotTableXWizard(ModelItem, API.ExpressionLanguage);
            WindowHelper.SetMainWindowAsOwner(wizard);
            wizard.ShowDialog();
        }
    }
}
