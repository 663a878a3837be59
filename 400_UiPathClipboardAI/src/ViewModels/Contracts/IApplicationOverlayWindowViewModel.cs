/*
 * Overlay window view model: ShowAsync takes overlay info and yields a bool, while Hide is
 * synchronous.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IApplicationOverlayWindowViewModel
    {
        Task<bool> ShowAsync(AppOverlayInfo info);

        void Hide();
    }
}
