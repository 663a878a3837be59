using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Trees.TreeNodes
{
    /// <summary>The project tree as the web project pop-up refreshes it.</summary>
    public interface ITreeProjectExplorer
    {
        Task OnRefresh();
    }

    /// <summary>Copy and paste of the project tree's items through the clipboard.</summary>
    public interface ITreeClipboardCopyPasteHandler
    {
        Task<bool> HandlePaste();

        Task<bool> CanPaste();

        void HandleCopy(IEnumerable<object> data);

        bool CanCopy();
    }

    /// <summary>The copy and paste menu entries of one tree node.</summary>
    public interface ITreeClipboardCopyPasteItemUiService : IActionUiService<TreeNodeViewModel<IProjectItem>>
    {
    }

    /// <summary>The copy and paste menu entries of several selected tree nodes.</summary>
    public interface ITreeClipboardCopyPasteMultiItemUiService : IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>
    {
    }
}
