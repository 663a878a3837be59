using System;

namespace UiPath.Studio.Contracts.Wrappers
{
    /// <summary>
    /// Opens named mutexes shared between processes.
    /// </summary>
    public interface IMutexFactory
    {
        /// <summary>
        /// Opens the named mutex, creating it when it doesn't exist; createdNew tells whether it was
        /// created (and so is owned when initiallyOwned was asked).
        /// </summary>
        IMutex Create(bool initiallyOwned, string name, ref bool createdNew);
    }

    /// <summary>
    /// A named mutex; disposing it releases it when it is held.
    /// </summary>
    public interface IMutex : IDisposable
    {
        bool WaitOne(int millisecondsTimeout);
    }
}
