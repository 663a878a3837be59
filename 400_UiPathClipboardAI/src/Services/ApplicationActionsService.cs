/*
 * Ties app visibility to input tracking: showing the app starts the window trigger provider and
 * every mouse hook monitor, and hiding it stops them all. HideAppAsync does its work synchronously
 * and returns a completed task.
 */
using System;
using System.Threading.Tasks;

using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    internal class ApplicationActionsService : IApplicationActionsService
    {
        private readonly IActiveWindowTriggerProvider _activeWindowTriggerProvider;
        private readonly IMouseEventHookMonitorBuilder _monitorBuilder;

        public ApplicationActionsService(IActiveWindowTriggerProvider activeWindowTriggerProvider, IMouseEventHookMonitorBuilder monitorBuilder)
        {
            _activeWindowTriggerProvider=activeWindowTriggerProvider;
            _monitorBuilder=monitorBuilder;
        }

        public async Task ShowAppAsync()
        {
            // The provider is started before the mouse monitors. If the provider was never
            // initialized, this await returns before its event monitor has been created.
            await _activeWindowTriggerProvider.StartAsync();
            _monitorBuilder.GetMonitors().ForEach((m) =>
            {
                m.Start();
            });
        }

        public Task HideAppAsync()
        {
            _activeWindowTriggerProvider.Stop();
            _monitorBuilder.GetMonitors().ForEach((m) => {
                m.Stop();
            });

            return Task.CompletedTask;
        }
    }
}
