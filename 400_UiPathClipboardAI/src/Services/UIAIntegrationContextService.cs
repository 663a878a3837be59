/*
 * Remembers the most recent paste-context scope and hands out its context while that scope is
 * still undisposed.
 */
using System;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class UIAIntegrationContextService : IUIAIntegrationContextService
{
    private UIAIntegrationPasteContextScope _pasteContextScope;

    public IDisposable CreatePasteContextScope(IUIAIntegrationPasteContext pasteContext)
    {
        // Replaces any earlier scope, so only the newest one is ever consulted. Disposing an older
        // scope has no effect on this one.
        return _pasteContextScope = new UIAIntegrationPasteContextScope(pasteContext);
    }

    public IUIAIntegrationPasteContext GetPasteContext()
    {
        if (_pasteContextScope is not null && !_pasteContextScope.IsDisposed)
        {
            return _pasteContextScope.PasteContext;
        }

        return null;
    }
}
