/*
 * Toast window view model: ShowAsync takes a show request and yields a bool, while Hide is
 * synchronous.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IApplicationToastWindowViewModel
    {
        Task<bool> ShowAsync(ShowApplicationToastRequest request);

        void Hide();
    }
}
