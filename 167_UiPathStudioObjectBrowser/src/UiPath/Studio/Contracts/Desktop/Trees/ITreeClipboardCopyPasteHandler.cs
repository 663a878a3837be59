using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.Trees
{
    /// <summary>
    /// Copy and paste of a tree's items through the clipboard, with a paste check that a command's
    /// CanExecute can call. Part 200's handler of the same name (the project explorer's) checks a
    /// paste asynchronously; this one is kept beside its callers so that the shell, which imports
    /// both namespaces, sees only that one.
    /// </summary>
    public interface ITreeClipboardCopyPasteHandler
    {
        Task<bool> HandlePaste();

        bool CanPaste();

        void HandleCopy(IEnumerable<object> data);

        bool CanCopy();
    }
}
