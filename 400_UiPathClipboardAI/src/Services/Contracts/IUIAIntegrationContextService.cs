/*
 * Creates a disposable scope for a paste context and returns a paste context through
 * GetPasteContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUIAIntegrationContextService
    {
        IDisposable CreatePasteContextScope(IUIAIntegrationPasteContext pasteContext);

        IUIAIntegrationPasteContext GetPasteContext();
    }
}
