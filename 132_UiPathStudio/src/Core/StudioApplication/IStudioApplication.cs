/*
 * Contract for the Studio application lifecycle: starting with arguments, shutting down, busy
 * state with busy hooks, and loading and start-dialog completion events.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Core.StudioApplication
{
    public interface IStudioApplication : ICommandLineArgumentsExposer, IDisposable
    {

        event EventHandler LoadingCompleted;

        event EventHandler StartDialogsCompleted;

        bool IsBusy { get; }
        void AddBusyHook(IBusyHook busyHook);

        void Shutdown();
        void Start(string[] args);
    }
}
