/*
 * Forwards add-activity search calls to an inner service and ties that service to the command
 * palette. Open passes the context to the inner service, whose OpenTriggered, subscribed only
 * while connected, opens the palette with the AddActivity command and that context; the proxy then
 * raises its own OpenTriggered. Closing the palette reports the reason to the inner service, while
 * OnClosed both forwards to the inner service and raises the local Closed.
 */
using System;
using UiPath.Shared.Events;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    internal class AddActivitySearchCommandServiceProxy : MarshalByRefServiceProxyBase<IAddActivitySearchCommandService>,
        IAddActivitySearchCommandService
    {
        private readonly ICommandPaletteService _commandPaletteService;
        public event EventHandler<CloseEventArgs> Closed;

        public event EventHandler<OpenEventArgs> OpenTriggered;

        public AddActivitySearchCommandServiceProxy(ICommandPaletteService commandPaletteService, IAppDomainController appDomainController) : base(appDomainController)
        {
            _commandPaletteService = commandPaletteService;
            // Subscribed for the proxy's whole life rather than per connection, so the handler at
            // the end calls InnerService whenever the palette closes.
            _commandPaletteService.Closed += CommandPalleteCommands_CommandPaletteClosed;
        }

        public void Open(Shared.Search.ActivitySearchContext searchContext)
        {
            InnerService.Open(searchContext);

            OpenTriggered?.SafeInvoke(this, new OpenEventArgs(searchContext));
        }

        public void OnClosed(CloseReason closeReason)
        {
            InnerService.OnClosed(closeReason);

            Closed?.SafeInvoke(this, new CloseEventArgs(closeReason));
        }

        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            InnerService.OpenTriggered += InnerService_OpenTriggered;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            // Unsubscribe before the base disconnects, while InnerService can still be reached.
            InnerService.OpenTriggered -= InnerService_OpenTriggered;
            base.OnBeforeDisconnectFromInnerService();
        }

        private void InnerService_OpenTriggered(object sender, OpenEventArgs e)
        {
            _commandPaletteService.OpenCommandPalette("AddActivity", e.SearchContext);
        }

        private void CommandPalleteCommands_CommandPaletteClosed(object sender, CloseEventArgs e)
        {
            // Only the inner service is told here; the proxy's own Closed event is raised only
            // when OnClosed is called directly.
            InnerService.OnClosed(e.Reason);
        }
    }
}
