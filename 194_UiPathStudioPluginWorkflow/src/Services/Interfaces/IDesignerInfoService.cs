using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// What an open designer tells the editors of its activities, published in its editing
    /// context's services: the expression language of the workflow it shows.
    /// </summary>
    public interface IDesignerInfoService
    {
        ExpressionLanguage ExpressionLanguage { get; }
    }
}
