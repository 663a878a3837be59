using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared;

namespace UiPath.Studio.Plugin.Git
{
    /// <summary>
    /// The Git plug-in: when the studio starts it, the Git provider registered by
    /// <see cref="Configuration.GitServiceRegistry"/> is made known to the source control service.
    /// </summary>
    public class GitPlugin : BaseSourceControlPlugin<IGitSourceControl>
    {
        public GitPlugin(IGitSourceControl sourceControlProvider,
                         ISourceControlService sourceControlService,
                         IServiceResolver serviceResolver,
                         IApplicationInfoService applicationInfoService)
            : base(sourceControlProvider, sourceControlService, serviceResolver, applicationInfoService)
        {
        }

        public override string Name => "Git";

        public override Version Version => typeof(GitPlugin).Assembly.GetName().Version;
    }
}
