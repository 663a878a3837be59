/*
 * Declares two asynchronous window operations, a titled message dialog and a view-model dialog,
 * each completing with a boolean.
 */
using System.Threading.Tasks;

using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.DesignTime.Contracts
{
    internal interface IMainWindow
    {
        Task<bool> DialogAccepted(string title, string message);

        Task<bool> OpenDialog(BaseModel viewModel);
    }
}
