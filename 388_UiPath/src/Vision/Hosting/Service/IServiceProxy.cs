using System;

namespace UiPath.Vision.Hosting.Service
{
    /// <summary>
    /// A client's connection to one host; disposing it hands the host back for reuse.
    /// </summary>
    internal interface IServiceProxy : IDisposable
    {
        bool Ping();
    }
}
