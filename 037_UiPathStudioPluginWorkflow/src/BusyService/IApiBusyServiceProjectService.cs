/*
 * Asynchronous contract for starting, restatusing and disposing busy scopes; each call yields a
 * Task<bool>.
 */
namespace UiPath.Studio.Plugin.Workflow.BusyService;

public interface IApiBusyServiceProjectService
{
    Task<bool> Begin(string status, string scopeId);

    Task<bool> SetStatus(string status);

    Task<bool> DisposeBusyScope(string scopeId);
}
