using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities;

internal class InvokeProcessViewModel : BaseOrchestratorProcessViewModel
{
    public DesignInArgument<string> EntryPointPath { get; set; }

    public DesignProperty<InvokeProcessTargetSession> TargetSession { get; set; }

    public DesignInArgument<LogEntryType> LogEntry { get; set; }
    public DesignInArgument<LogExitType> LogExit { get; set; }
    public DesignInArgument<LogLevel> Level { get; set; }
    public DesignProperty<bool> UsePackage { get; set; }

    public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        LogEntry.Placeholder = UiPath_System_Activities.LogPlaceholder;
        LogExit.Placeholder = UiPath_System_Activities.LogPlaceholder;
        Level.Placeholder = UiPath_System_Activities.LogLevelPlaceholder;

        var order = 0;

        FolderPath.OrderIndex = order++;
        ProcessName.OrderIndex = order++;
        ContinueOnError.OrderIndex = order++;
        Timeout.OrderIndex = order++;
        LogEntry.OrderIndex = order++;
        LogExit.OrderIndex = order++;
        Level.OrderIndex = order++;
        EntryPointPath.OrderIndex = order++;
        TargetSession.OrderIndex = order++;

        return base.InitializeAsync(activityProperties);
    }
}
