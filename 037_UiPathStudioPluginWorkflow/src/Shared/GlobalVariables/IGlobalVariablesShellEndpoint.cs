/*
 * Contract for a shell-side notification that global variables changed, which returns a bool.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesShellEndpoint
    {
        public Task<bool> OnGlobalVariablesChanged();
    }
}
