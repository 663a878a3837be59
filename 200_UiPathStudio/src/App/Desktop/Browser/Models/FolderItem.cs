/*
 * Folder node of a browser tree that keeps both files and subfolders in Children, while its
 * tree-model methods deal only in subfolders. GetChildren ignores refresh and returns a new
 * filtered list, so changing that list leaves Children alone. SyncItem copies name, path and
 * parent from another folder, but not its children.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.App.Desktop.Browser.Models
{
    public class FolderItem : BrowserItem, ITreeModel<FolderItem>
    {
        public List<BrowserItem> Children { get; } = new List<BrowserItem>();

        public FolderItem(string name, string path, FolderItem parent) : base(name, path, parent)
        {
        }

        public IReadOnlyCollection<FolderItem> GetChildren(bool refresh = false)
        {
            return Children.OfType<FolderItem>().ToList();
        }

        public void AddChild(FolderItem child)
        {
            Children.Add(child);
        }

        public void ClearChildren()
        {
            Children.Clear();
        }

        public void RemoveChild(FolderItem child)
        {
            Children.Remove(child);
        }

        public void SyncItem(FolderItem otherItem)
        {
            CopyFrom(otherItem);
        }

    }
}
