using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities;

internal class SetTransactionProgressViewModel : BaseOrchestratorClientActivityViewModel
{
    public DesignInArgument<QueueItem> TransactionItem { get; set; }
    public DesignInArgument<string> Progress { get; set; }

    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        await base.InitializeAsync(activityProperties);

        var i = 1;

        FolderPath.OrderIndex = i++;
        TransactionItem.OrderIndex = i++;
        Progress.OrderIndex = i++;
        TimeoutMS.OrderIndex = i++;
        ContinueOnError.OrderIndex = i++;
    }
}
