/*
 * Design-time view model for invoking a process. It adds logging settings, an entry point path and
 * a target session to the inherited Orchestrator process properties, sets placeholders on the
 * three logging inputs and fixes the display order.
 */
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class InvokeProcessViewModel : BaseOrchestratorProcessViewModel
    {
        public DesignInArgument<string> EntryPointPath { get; set; }

        public DesignProperty<InvokeProcessTargetSession> TargetSession { get; set; }

        #region Properties

        public DesignInArgument<LogEntryType> LogEntry { get; set; }

        public DesignInArgument<LogExitType> LogExit { get; set; }

        public DesignInArgument<LogLevel> Level { get; set; }

        public DesignProperty<bool> UsePackage { get; set; }

        #endregion

        protected override void InitializeModel()
        {
            base.InitializeModel();

            LogEntry.Placeholder = UiPath_System_Activities.LogPlaceholder;
            LogExit.Placeholder = UiPath_System_Activities.LogPlaceholder;
            Level.Placeholder = UiPath_System_Activities.LogLevelPlaceholder;

            // Order properties
            var order = 0;
            // Indices run from 0 for FolderPath up to 8 for TargetSession. The logging inputs sit
            // at 4 to 6, between Timeout and EntryPointPath.
            FolderPath.OrderIndex = order++;
            ProcessName.OrderIndex = order++;
            ContinueOnError.OrderIndex = order++;
            Timeout.OrderIndex = order++;
            LogEntry.OrderIndex = order++;
            LogExit.OrderIndex = order++;

            Level.OrderIndex = order++;
            EntryPointPath.OrderIndex = order++;
            TargetSession.OrderIndex = order;
        }
    }
}
