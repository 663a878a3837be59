using System.Linq;
using UiPath.Studio.App.Desktop.Browser.Models;
using UiPath.Studio.App.Desktop.TreeNodes;

namespace UiPath.Studio.App.Desktop.Browser.ViewModels
{
    /// <summary>
    /// A folder of the browser tree; its subfolders become child nodes and its files are listed.
    /// </summary>
    public class FolderViewModel : TreeNodeViewModel<FolderItem>
    {
        public FolderViewModel(ITreeNodeViewModel<FolderItem> parent, FolderItem model) : base(parent, model)
        {
            foreach (var folder in model.GetChildren())
            {
                Children.Add(new FolderViewModel(this, folder));
            }

            Files = model.Children.OfType<FileItem>().Select(file => new FileViewModel(file)).ToList();
        }

        public override string DisplayName => Model?.Name;

        public System.Collections.Generic.IReadOnlyList<FileViewModel> Files { get; }
    }
}
