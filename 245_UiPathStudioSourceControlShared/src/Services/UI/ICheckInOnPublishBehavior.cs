/*
 * Shows a check-in dialog asynchronously using the title the caller supplies.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public interface ICheckInOnPublishBehavior
    {
        Task ShowCheckInDialog(string title);
    }
}
