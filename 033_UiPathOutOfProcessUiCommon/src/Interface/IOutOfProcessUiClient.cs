/*
 * A disposable IUiStarter that also exposes a process id.
 */
using System;

namespace UiPath.OutOfProcessUi.Common.Interface
{
    public interface IOutOfProcessUiClient : IUiStarter, IDisposable
    {
        int ProcessId { get; set; }
    }
}
