/*
 * Forwards busy-status calls to the shell through the _proxy inherited from
 * TwoWayProjectEndpointBase and returns each call's boolean result unchanged. The class keeps no
 * state of its own, and scope ids are passed through as given.
 */
using System;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.BusyService;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Project.BusyService
{
    public sealed class ApiBusyServiceProjectEndpoint : TwoWayProjectEndpointBase<IApiBusyServiceShellEndpoint>, IApiBusyServiceProjectEndpoint
    {
        public ApiBusyServiceProjectEndpoint()
        {
        }

        public async Task<bool> Begin(string status, string scopeId)
        {
            // Because the call is awaited, a faulted proxy call rethrows its exception to whoever
            // called Begin.
            return await _proxy.Begin(status, scopeId);
        }

        public async Task<bool> SetStatus(string status)
        {
            return await _proxy.SetStatus(status);
        }

        public async Task<bool> DisposeBusyScope(string scopeId)
        {
            return await _proxy.DisposeBusyScope(scopeId);
        }
    }
}
