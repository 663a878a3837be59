/*
 * Splits the current version into two roles: the proxy can only set it and the service can only
 * read it.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IAppdomainApplicationInfoProxy
    {
        Version CurrentVersion { set; }
    }

    public interface IAppdomainApplicationInfoService
    {
        Version CurrentVersion { get; }
    }
}
