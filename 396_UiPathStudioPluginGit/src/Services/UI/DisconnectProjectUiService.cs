/*
 * Git variant of the disconnect-project command: it passes its dependencies to the shared base and
 * supplies the icon key and the warning text.
 */
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using System;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class DisconnectProjectUiService : BaseDisconnectProjectUiService<IGitSourceControl>
    {
        protected override string IconKey => "GitDisconnectRepositoryIcon";

        public DisconnectProjectUiService(IGitSourceControl sourceControl, IProjectService projectService,
                                          IMessageBoxService messageBoxService, ICommandFactory commandFactory,
                                          IResourceIconsService resourceIconsService)
            : base(sourceControl, projectService, messageBoxService, commandFactory, resourceIconsService)
        {
        }

        /// <summary>
        /// The warning names the working directory of the current Git session. With no session
        /// there is no directory to name, so ArgumentNullException is thrown instead.
        /// </summary>
        protected override string GetDeleteWarning()
        {
            var session = _sourceControl.GetCurrentSession();
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            return string.Format(Resources.DisconnectFromGitWarning, session.WorkingDirectory);
        }
    }
}
