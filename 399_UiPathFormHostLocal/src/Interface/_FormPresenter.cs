/*
 * Contract for designing a form under an owner window and rendering a form from render options.
 */
using System;
using System.Threading.Tasks;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.Host.Local.Interface
{
    public interface IFormPresenter
    {
        Task<string> Design(IntPtr ownerWindowHandle);

        string Render(FormRenderOptions formRenderOptions);
    }
}
