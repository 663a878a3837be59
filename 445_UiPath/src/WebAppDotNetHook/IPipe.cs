/*
 * Disposable byte pipe with buffer, offset and count Read and Write methods and a message-complete
 * flag.
 */
using System;

namespace UiPath.WebAppDotNetHook
{
    interface IPipe : IDisposable
    {
        bool IsMessageComplete { get; }
        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);
    }
}
