using System;

namespace UiPath.Studio.Core.StudioApplication
{
    /// <summary>
    /// Represents the Studio busy state.
    /// </summary>
    public interface IBusyHook : IDisposable
    {
        /// <summary>
        /// While true, the application is considered busy.
        /// </summary>
        bool IsBusy { get; }
    }
}
