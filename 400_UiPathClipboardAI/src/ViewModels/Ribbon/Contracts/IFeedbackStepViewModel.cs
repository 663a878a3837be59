/*
 * Disposable feedback step view model. It reports its step type and active state, is activated and
 * deactivated asynchronously, and raises events that request deactivation or navigation to another
 * FeedbackStep.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Design.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IFeedbackStepViewModel : IBaseViewModel, IDisposable
    {
        event EventHandler DeactivateRequested;
        event EventHandler<FeedbackStep> NavigateRequested;
        
        bool IsActive { get; }
        
        FeedbackStep Type { get; }
        
        Task NotifyActivateAsync();
        Task NotifyDeactivateAsync();
    }
}
