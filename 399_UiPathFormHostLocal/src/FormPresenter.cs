/*
 * Opens the form window either to design a form or to render one, always pointing it at a web
 * content folder resolved once by the static constructor. Design passes an owner window handle and
 * returns the window's asynchronous result. Render passes render options and returns the form JSON
 * with its data. If the content folder is missing, the static constructor throws, and the type
 * fails to initialize.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.Host.Local.Interface;

namespace UiPath.Form.Host.Local
{
    public class FormPresenter : IFormPresenter
    {
        private static readonly string _webAppRootFolder;

        static FormPresenter()
        {
            _webAppRootFolder = GetWebAppRootFolder();
        }

        public Task<string> Design(nint ownerWindowHandle)
        {
            var result = new FormWindow(_webAppRootFolder, ownerWindowHandle).GetResult();

            return result;
        }

        public string Render(FormRenderOptions formRenderOptions)
        {
            var result = new FormWindow(_webAppRootFolder, formRenderOptions).GetFormWithData();

            return result;
        }

        public static string GetWebAppRootFolder()
        {
            // The content folder sits two levels above the assembly directory, so an assembly in
            // X\lib\net resolves to X\content\UI.
            var path = Path.Combine("..", "..", "content", "UI");
            var root = Path.GetDirectoryName(typeof(FormPresenter).Assembly.Location);
            path = Path.GetFullPath(Path.Combine(root, path));
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Web contents directory not found. Path: " + path);
            }

            return path;
        }
    }
}
