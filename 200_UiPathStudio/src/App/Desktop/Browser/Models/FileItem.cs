/*
 * A leaf browser entry that only passes name, path and parent to BrowserItem.
 */
namespace UiPath.Studio.App.Desktop.Browser.Models
{
    public class FileItem : BrowserItem
    {
        public FileItem(string name, string path, FolderItem parent) : base(name, path, parent)
        {
        }
    }
}
