using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Media;
using Designer.BackEnd;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    /// <summary>
    /// The metadata of the activities whose packages describe them (the cross-platform ones): the
    /// activities' registration hands it each such assembly with its resource assembly; each
    /// activity type found in the assembly keeps its information, and that information the resource
    /// manager of its texts (the first of the assembly's resource manager names that the resource
    /// assembly holds). The metadata of this version names no icons, colors or factories.
    /// </summary>
    internal class ActivityViewModelService : IActivityViewModelService
    {
        private readonly ConcurrentDictionary<Type, ActivityInformation> _metadata = new ConcurrentDictionary<Type, ActivityInformation>();
        private readonly ConcurrentDictionary<ActivityInformation, IResourceManager> _resourceManagers = new ConcurrentDictionary<ActivityInformation, IResourceManager>();

        public void ProcessActivities(ActivitiesContext context, Assembly activitiesAssembly, Assembly resourcesAssembly, ActivitiesAssemblyInformation activitiesAssemblyInformation)
        {
            if (activitiesAssembly == null || activitiesAssemblyInformation == null)
            {
                return;
            }

            var resourceManager = CreateResourceManager(resourcesAssembly, activitiesAssemblyInformation);
            foreach (var activityInformation in activitiesAssemblyInformation.Activities.Where(a => !string.IsNullOrEmpty(a?.FullName)))
            {
                var activityType = activitiesAssembly.GetType(activityInformation.FullName, false);
                if (activityType == null)
                {
                    continue;
                }

                _metadata[activityType] = activityInformation;
                if (resourceManager != null)
                {
                    _resourceManagers[activityInformation] = resourceManager;
                }
            }
        }

        /// <summary>The built-in activities' metadata is read the same way (their own assembly and its metadata assembly).</summary>
        public void ProcessSystemActivities(ActivitiesContext context, Assembly activitiesAssembly, Assembly resourcesAssembly, ActivitiesAssemblyInformation activitiesAssemblyInformation)
            => ProcessActivities(context, activitiesAssembly, resourcesAssembly, activitiesAssemblyInformation);

        public ActivityInformation GetActivityMetadata(Type activityType)
            => activityType != null && _metadata.TryGetValue(activityType, out var information) ? information : null;

        public IResourceManager GetResourceManager(ActivityInformation activityInformation)
            => activityInformation != null && _resourceManagers.TryGetValue(activityInformation, out var resourceManager) ? resourceManager : null;

        /// <summary>The view model type that the metadata names, from the activity's assembly.</summary>
        public Type ResolveViewModelType(Type activityType)
        {
            var viewModelType = GetActivityMetadata(activityType)?.ViewModelType;
            return string.IsNullOrEmpty(viewModelType) ? null : activityType.Assembly.GetType(viewModelType, false) ?? Type.GetType(viewModelType, false);
        }

        // The metadata of this version names no factory, icon or color: the designer's own sources give them.
        public Type ResolveFactoryType(Type activityType) => null;

        public IActivityFactory GetFactoryForActivityType(Type activityType, Activity parent) => null;

        public List<object> GetRequiredValuesForActivity(IActivityFactory factoryInstance) => new List<object>();

        public DrawingImage GetIcon(Type activityType) => null;

        public DrawingImage GetIconByActivityTypeAndKey(Type activityType, string key) => null;

        public string GetColor(Type activityType) => null;

        /// <summary>The activity's category path (its text, segments split at the dots); empty without metadata.</summary>
        public List<string> GetOrderedCategories(Type activityType)
        {
            var information = GetActivityMetadata(activityType);
            var category = information?.CategoryKey == null ? null : GetResourceManager(information)?.GetString(information.CategoryKey) ?? information.CategoryKey;
            return string.IsNullOrEmpty(category)
                ? new List<string>()
                : category.Split('.').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        private static IResourceManager CreateResourceManager(Assembly resourcesAssembly, ActivitiesAssemblyInformation information)
        {
            if (resourcesAssembly == null)
            {
                return null;
            }

            var names = information.ResourceManagerNames ?? (information.ResourceManagerName != null ? new[] { information.ResourceManagerName } : Array.Empty<string>());
            var resources = resourcesAssembly.GetManifestResourceNames();
            var name = names.FirstOrDefault(n => resources.Contains(n + ".resources"));
            return name == null ? null : new ResourceManagerWrapper(new ResourceManager(name, resourcesAssembly));
        }
    }
}
