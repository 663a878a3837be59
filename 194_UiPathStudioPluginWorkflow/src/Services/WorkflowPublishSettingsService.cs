/*
 * Assembles the publish settings for a project. It starts from the given defaults, or from the
 * project name when there are none, and collects every project item. When the defaults are full
 * project publish settings, it also copies their tags, file groups, publisher and packages. The
 * publish settings service then updates the model, and GetUserInput decides whether it is
 * returned. Here GetUserInput accepts at once; the UI subclass overrides it with a dialog.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class WorkflowPublishSettingsService : PublishSettingsService, IProjectPublishSettingsService
    {
        private readonly IPublishSettingsService _publishSettingsService;

        public WorkflowPublishSettingsService(IPublishSettingsService publishSettingsService, IProjectVersionService projectVersionService, IPublishSettingsFeedUpdater publishSettingsFeedUpdater) : base(projectVersionService, publishSettingsFeedUpdater)
        {
            _publishSettingsService = publishSettingsService;
        }

        private string GetPackageNameFromProjectName(IProject project)
        {
            // Only spaces are replaced. "My Project" becomes "My.Project".
            return project.DisplayName.Replace(' ', '.');
        }

        public virtual async Task<ProjectPublishSettings> GetSettings(IPublishSettings defaultSettings, IProject project)
        {
            // With null defaults, the package name comes from the project and the output type
            // falls back to the process type.
            var response = new ProjectPublishSettings
            {
                PackageName = defaultSettings?.PackageName ?? GetPackageNameFromProjectName(project),
                PublishOutputType = defaultSettings?.PublishOutputType ?? PublishOutputType.UiPathProcess
            };

            // The predicate accepts every item, so the whole project tree is included.
            response.AllProjectItems = await project.Root.GetAllProjectItems(projectItem => true);

            // settings and response refer to the same object, so later changes to settings are
            // what the method returns.
            var settings = response;

            // These fields are copied only when the defaults are the richer ProjectPublishSettings
            // type. They are assigned directly from the defaults object.
            if (defaultSettings is ProjectPublishSettings defaultProjectSettings)
            {
                settings.Tags = defaultProjectSettings.Tags;

                settings.NugetFileGroups = defaultProjectSettings.NugetFileGroups;

                settings.ObjectPublisher = defaultProjectSettings.ObjectPublisher;

                settings.AllPackages = defaultProjectSettings.AllPackages;
            }


            // The update runs after the copies above, so it sees the fully filled model. The user
            // input step comes last, so it sees the updated values.
            await _publishSettingsService.UpdateSettings(settings, defaultSettings, project);
            var validationResult = await GetUserInput(settings);

            // Anything other than true, including false or a null from a dismissed dialog, makes
            // the method return null.
            return validationResult == true ? settings : null;
        }

        /// <summary>
        /// Subclasses override this to confirm or edit the model. The model is the same object
        /// GetSettings returns.
        /// </summary>
        protected virtual Task<bool?> GetUserInput(ProjectPublishSettings model)
        {
            return Task.FromResult<bool?>(true);
        }
    }
}
