using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Browser.Models
{
    /// <summary>
    /// File-browser node with name, path and parent folder. All three can change only through the
    /// constructor or CopyFrom.
    /// </summary>
    public abstract class BrowserItem : ICopyFrom<BrowserItem>
    {
        protected BrowserItem(string name, string path, FolderItem parent)
        {
            Name = name;
            Path = path;
            Parent = parent;
        }

        /// <summary>
        /// Gets the current name of the item
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the parent item of the item
        /// </summary>
        public FolderItem Parent { get; private set; }

        public string Path { get; private set; }

        /// <summary>
        /// A null source leaves this item unchanged. All three fields are overwritten together.
        /// </summary>
        public virtual void CopyFrom(BrowserItem other)
        {
            if (other == null)
            {
                return;
            }

            Parent = other.Parent;
            Name = other.Name;
            Path = other.Path;
        }
    }
}
