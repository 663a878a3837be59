/*
 * Disposable ribbon toolbar step. It reports its step type and active state and receives async
 * activate, deactivate and ensure-visibility notifications. It raises events requesting
 * deactivation, minimizing, navigation, and showing, hiding, disabling or enabling the dynamic
 * island.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Design.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IRibbonToolbarStepViewModel: IBaseViewModel, IDisposable
    {
        event EventHandler DeactivateRequested;
        event EventHandler MinimizeRequested;
        event EventHandler<RibbonToolbarStep> NavigateRequested;
        event EventHandler<RibbonDynamicIslandRequestEventArgs> DynamicIslandRequested;
        /// <summary>
        /// The uint argument is the id of the dynamic island message to hide.
        /// </summary>
        event EventHandler<uint> DynamicIslandHideRequested;
        event EventHandler DynamicIslandDisableRequested;
        event EventHandler DynamicIslandEnableRequested;

        bool IsActive { get; }

        RibbonToolbarStep Type { get; }

        Task NotifyActivateAsync();
        Task NotifyDeactivateAsync();
        Task NotifyEnsureVisibilityRequestedAsync();
    }
}
