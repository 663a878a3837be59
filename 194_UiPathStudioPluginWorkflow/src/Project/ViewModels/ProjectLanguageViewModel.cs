using System;
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Project.ViewModels
{

    // This class is the ViewModel of the status bar item for the workflow expression language and it is inherited from a UI public class exposed by Studio
    public class ProjectLanguageViewModel : StatusBarLabelViewModel
    {
        /// <summary>
        /// The key is a new GUID per instance, so each view model registers as its own status bar
        /// item.
        /// </summary>
        private readonly string _languageLabelKey = Guid.NewGuid().ToString();

        public ProjectLanguageViewModel(IProjectService projectService, IStatusBarService statusBarService)
        {
            FontWeight = FontWeights.DemiBold;
            IsEnabled = false;
            OrderNumber = 100;

            // The label is set only when a project opens; until then it stays empty.
            projectService.ProjectOpened += (s, e) => Update(projectService.CurrentProject);

            //Register  for being displayed on the status bar
            statusBarService.RegisterStatusBarItem(this, _languageLabelKey);
        }

        private void Update(IProject project)
        {
            // Any language other than C#, including a project that is not a workflow model, gets
            // the VB text.
            if ((project as IWorkflowProjectModel)?.ExpressionLanguage == UiPath.Project.ExpressionLanguage.CSharp)
            {
                Label = UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings.CSharp_ExpressionLanguage_Text;
                ToolTip = LocalizationResources.strings.Project_CSharpLanguage_Tooltip;
            }
            else
            {
                Label = UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings.VB_ExpressionLanguage_Text;
                ToolTip = LocalizationResources.strings.Project_VBLanguage_Tooltip;
            }
        }
    }
}
