/*
 * Disposable mouse hook monitor whose listeners are added through AddListener, while Start and
 * Stop switch monitoring on and off.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IMouseEventHookMonitor : IDisposable
    {
        void AddListener(IMouseEventHookListener listener);

        void Start();

        void Stop();
    }
}
