/*
 * Exposes the current Config, debug and execution-cache switches, merging with a JSON config
 * string, and reloading through Refresh.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IConfigService
    {
        bool IsDebugModeEnabled { get; }

        bool IsExecutionCacheEnabled { get; }

        Config Get();

        Config MergeWith(string jsonConfig);

        void Refresh();
    }
}
