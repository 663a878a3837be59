using System.Threading.Tasks;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.Interfaces
{
    /// <summary>
    /// .NET API related to running Form Designer and Renderer.
    /// </summary>
    public interface IFormPresenter
    {
        /// <summary>
        /// Run the Form Designer
        /// </summary>
        /// <param name="inputContent">The HTML content used by the Designer</param>
        /// <param name="ownerWindowHandle">The owner Window handle. This can be the handle of the parent process</param>
        /// <returns>The HTML content saved by the Designer</returns>
        Task<string> Design(string inputContent, System.IntPtr ownerWindowHandle);

        /// <summary>
        /// Run the Form Renderer
        /// </summary>
        /// <param name="inputContent">The HTML content to be rendered</param>
        /// <param name="formRenderOptions">Options for rendering the HTML content</param>
        /// <returns>The populated HTML content</returns>
        Task<string> Render(string inputContent, FormRenderOptions formRenderOptions);
    }
}
