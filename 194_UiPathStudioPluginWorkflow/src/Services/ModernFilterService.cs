using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// One entry per package: a package uses modern when the project has the modern design
    /// experience and the package has modern activities.
    /// </summary>
    internal class ModernFilterService : IModernFilterService
    {
        private readonly IProjectWrapper _projectWrapper;

        public ModernFilterService(IProjectWrapper projectWrapper)
        {
            _projectWrapper = projectWrapper;
        }

        public IEnumerable<PackageModernInfo> GetPackageModels(IEnumerable<ActivityModel> activityModels)
        {
            var isModernProject = _projectWrapper?.ModernBehavior ?? false;
            return (activityModels ?? Enumerable.Empty<ActivityModel>())
                .GroupBy(activity => activity.PackageName)
                .Select(package => new PackageModernInfo
                {
                    PackageName = package.Key,
                    PackageUsesModern = isModernProject && package.Any(activity => activity.IsConsideredModern())
                })
                .ToList();
        }
    }
}
