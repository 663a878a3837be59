using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces
{
    /// <summary>
    /// Opens the workflow of a reference result and shows the activity that it names.
    /// </summary>
    public interface IActivityReferenceNavigator
    {
        Task NavigateToSourceAsync(IReferenceResult result);
    }
}
