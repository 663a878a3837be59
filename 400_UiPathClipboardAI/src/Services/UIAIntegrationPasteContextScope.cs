/*
 * Scope whose disposal only sets a flag; the context stays referenced, and calling `Dispose` again
 * has no further effect.
 */
using System;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal record UIAIntegrationPasteContextScope : IDisposable
{
    private bool _disposed;
    private readonly IUIAIntegrationPasteContext _pasteContext;
    public UIAIntegrationPasteContextScope(IUIAIntegrationPasteContext pasteContext)
    {
        _pasteContext = pasteContext;
    }

    public bool IsDisposed
    {
        get => _disposed;
        private set => _disposed = value;
    }

    public IUIAIntegrationPasteContext PasteContext => _pasteContext;

    public void Dispose()
    {
        IsDisposed = true;
    }
}
