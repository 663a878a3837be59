using System.Activities.DesignViewModels;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities;

[ExcludeFromCodeCoverage]
internal class RemoveDataRowViewModel : DesignPropertiesViewModel
{
    public DesignInOutArgument<DataTable> DataTable { get; set; }
    public DesignInArgument<int> RowIndex { get; set; }
    public DesignInArgument<DataRow> Row { get; set; }

    public RemoveDataRowViewModel(IDesignServices services) : base(services)
    {
    }

    protected override void InitializeModel()
    {
        var actionsService = new MenuActionsService(ModelItem);

        actionsService
            .RegisterProperty(RowIndex, UiPath_System_Activities.RemoveDataRowRowIndexDisplayName)
            .RegisterProperty(Row, UiPath_System_Activities.RemoveDataRowRowDisplayName)
        .SetDefaultProperty(RowIndex)
        .Build();
    }
}
