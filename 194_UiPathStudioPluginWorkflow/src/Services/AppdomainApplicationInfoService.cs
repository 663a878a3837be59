/*
 * Exposes one settable Version property through two interfaces and keeps no other state.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System;
using UiPath.WebService.AssemblyGeneration;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class AppdomainApplicationInfoService : MarshalByRefServiceBase, IAppdomainApplicationInfoService, IAppdomainApplicationInfoProxy
    {
        public Version CurrentVersion { get; set; }
    }
}
