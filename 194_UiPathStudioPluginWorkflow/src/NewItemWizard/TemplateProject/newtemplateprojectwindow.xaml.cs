/*
 * Code-behind for the template-project dialog. After the XAML is loaded, it attaches the new-item
 * wizard behavior to the window and its wizard element.
 */
using System.Windows;
using ClosedXML.Excel;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using IWorkflowProjectRepository = UiPath.Project.IWorkflowProjectRepository;
using Strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;
using IWorkflowProject = UiPath.Project.IWorkflowProject;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject
{
    public partial class NewTemplateProjectWindow : BaseWindow
    {
        public NewTemplateProjectWindow()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates the wizard element the behavior
            // receives.
            new NewItemWizardWindowBehavior(this, wizard).Attach();
        }
    }
}
