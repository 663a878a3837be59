using UiPath.Studio.App.Desktop.Browser.Models;

namespace UiPath.Studio.App.Desktop.Browser.ViewModels
{
    /// <summary>
    /// A file shown in the browser.
    /// </summary>
    public class FileViewModel
    {
        public FileViewModel(FileItem model)
        {
            Model = model;
        }

        public FileItem Model { get; }

        public string DisplayName => Model?.Name;
    }
}
