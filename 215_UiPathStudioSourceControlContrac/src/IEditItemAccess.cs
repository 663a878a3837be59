/*
 * Manages editing access to items: asks whether a path is being edited, and begins or ends an
 * edit. Beginning returns a result describing the outcome.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IEditItemAccess
    {
        bool IsEditing(string path);

        Task<bool> IsEditingAsync(string path);

        Task<BeginAccessResult> BeginEditItemAsync(IBeginAccessArgs args);

        Task EndEditItemAsync(IEndAccessArgs args);
    }
}
