using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    public static class AssemblyContainerExtensions
    {
        /// <summary>
        /// The loaded assemblies that can hold activities (System.Activities and those that
        /// reference it).
        /// </summary>
        public static IReadOnlyCollection<Assembly> GetActivitiesAssemblies(this IAssemblyContainer assemblyContainer)
            => assemblyContainer.Assemblies
                .Select(assemblyInfo => assemblyInfo.Assembly)
                .Where(assembly => assembly.HasSystemActivitiesReference())
                .ToList();
    }
}
