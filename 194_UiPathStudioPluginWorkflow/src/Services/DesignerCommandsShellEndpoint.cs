/*
 * Shell-side endpoint for designer edit commands: copy, cut, paste, undo, redo and help. Each
 * query and each command is passed as a lambda over the project-side endpoint to the inherited
 * RemoteExecute. The only call coming the other way is OnCanEditChanged, which turns an incoming
 * notification into the local CanEditChanged event.
 */
using System.Threading.Tasks;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using System;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class DesignerCommandsShellEndpoint : TwoWayShellEndpointBase<
        IDesignerCommandsShellEndpoint, IDesignerCommandsProjectEndpoint>,
        IDesignerCommandsShellEndpoint,
        IDesignerCommandsShellService

    {
        public event EventHandler CanEditChanged;
        public DesignerCommandsShellEndpoint(IProjectProcessController appDomainController)
            : base(appDomainController)
        {
        }

        /// <summary>
        /// Returns an already completed task holding a new Void, because the signature needs a
        /// result value; event handlers run synchronously before it returns.
        /// </summary>
        public Task<Void> OnCanEditChanged()
        {
            CanEditChanged?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(new Void());
        }

        /// <summary>
        /// The Can* queries hand back the task from RemoteExecute directly, while the execute
        /// methods below await it.
        /// </summary>
        public Task<bool> CanCopy()
            => RemoteExecute(s => s.CanCopy());

        public Task<bool> CanCut()
            => RemoteExecute(s => s.CanCut());

        public Task<bool> CanPaste()
            => RemoteExecute(s => s.CanPaste());

        public Task<bool> CanUndo()
            => RemoteExecute(s => s.CanUndo());

        public Task<bool> CanRedo()
            => RemoteExecute(s => s.CanRedo());

        public async Task CopyExecute()
            => await RemoteExecute(s => s.CopyExecute());

        public async Task CutExecute()
            => await RemoteExecute(s => s.CutExecute());

        public async Task PasteExecute()
            => await RemoteExecute(s => s.PasteExecute());

        public async Task UndoExecute()
            => await RemoteExecute(s => s.UndoExecute());

        public async Task RedoExecute()
            => await RemoteExecute(s => s.RedoExecute());

        public Task<bool> CanOpenHelp()
            => RemoteExecute(s => s.CanOpenHelp());

        public async Task OpenHelpExecute()
            => await RemoteExecute(s => s.OpenHelpExecute());
    }
}
