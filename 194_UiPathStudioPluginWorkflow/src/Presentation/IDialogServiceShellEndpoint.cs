/*
 * Shell-side contract that shows a file-selection dialog from a title and starting path and
 * returns a wrapped result.
 */
using UiPath.Studio.Plugin.Workflow.DialogServices.Models;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    public interface IDialogServiceShellEndpoint
    {
        Task<DialogWrapper> ShowSelectFileDialog(string title, string initialPath);
    }
}
