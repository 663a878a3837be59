/*
 * Publish page that holds a template description and the default name and description for new
 * projects.
 */
namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface ITemplateInfoViewModel : IBasePublishWizardPageViewModel
    {
        string TemplateDescription { get; set; }

        string DefaultProjectName { get; set; }

        string DefaultProjectDescription { get; set; }
    }
}
