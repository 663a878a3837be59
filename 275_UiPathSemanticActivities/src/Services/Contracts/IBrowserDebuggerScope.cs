using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// A browser debugger attached for the span of one execution, detached when disposed.
    /// </summary>
    internal interface IBrowserDebuggerScope : IDisposable
    {
        bool IsAttached { get; }

        bool IsBannerVisible { get; }

        Task<bool> AttachAsync(IUiNodeX nodeX, CancellationToken token);
    }
}
