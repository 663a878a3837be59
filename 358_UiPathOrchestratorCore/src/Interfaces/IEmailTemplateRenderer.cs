using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// Renders one of the server's e-mail templates (its Razor view "/Views/Templates/NAME.cshtml")
    /// over its model (a view model of Model/Email) into the mail's HTML body.
    /// </summary>
    public interface IEmailTemplateRenderer
    {
        Task<string> RenderAsync<TModel>(string templateName, TModel model);
    }
}
