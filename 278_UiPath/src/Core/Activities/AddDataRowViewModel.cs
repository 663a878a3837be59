/*
 * Design-time view model for adding a row to a data table, exposing the table as an in/out
 * argument and two alternative row inputs: a DataRow or an object array.
 */
using System.Activities;
using System.Activities.ViewModels;
using System.Activities.DesignViewModels;
using System.Data;
using UiPath.Activities.System.Properties;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class AddDataRowViewModel : DesignPropertiesViewModel
    {
        public DesignInOutArgument<DataTable> DataTable { get; set; }
        public DesignInArgument<DataRow> DataRow { get; set; }
        public DesignInArgument<object[]> ArrayRow { get; set; }

        public AddDataRowViewModel(IDesignServices services) : base(services)
        {
        }

        protected override void InitializeModel()
        {
            // Both row inputs are registered under their localized display names, and DataRow is
            // set as the default before Build is called.
            new MenuActionsService(ModelItem)
                .RegisterProperty(DataRow, UiPath_System_Activities.AddDataRowDataRowDisplayName)
                .RegisterProperty(ArrayRow, UiPath_System_Activities.AddDataRowArrayRowDisplayName)
                .SetDefaultProperty(DataRow)
                .Build();
        }

    }
}
