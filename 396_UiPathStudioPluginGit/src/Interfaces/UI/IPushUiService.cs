/*
 * Declares the push action as a Studio control, a push for a session, a can-execute check paired
 * with an asynchronous execute, and a PushExecuted event.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System;
    using System.Threading.Tasks;

    using Core;

    using Studio.Contracts.Desktop;

    public interface IPushUiService
    {
        ActionControlDescription CreatePushControl();

        Task PushAsync(IGitSession session);

        bool PushCommandCanExecute();

        Task PushCommandExecuteAsync();

        event EventHandler PushExecuted;
    }
}
