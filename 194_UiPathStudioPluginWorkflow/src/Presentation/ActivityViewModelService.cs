using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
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
    /// assembly holds), its assembly's defaults (color, icon) and the assembly that holds its icons.
    /// </summary>
    internal class ActivityViewModelService : IActivityViewModelService
    {
        private readonly ConcurrentDictionary<Type, ActivityInformation> _metadata = new ConcurrentDictionary<Type, ActivityInformation>();
        private readonly ConcurrentDictionary<ActivityInformation, IResourceManager> _resourceManagers = new ConcurrentDictionary<ActivityInformation, IResourceManager>();
        private readonly ConcurrentDictionary<ActivityInformation, (ActivitiesAssemblyInformation Assembly, Assembly Resources)> _sources =
            new ConcurrentDictionary<ActivityInformation, (ActivitiesAssemblyInformation, Assembly)>();
        private readonly ConcurrentDictionary<Assembly, ResourceDictionary> _icons = new ConcurrentDictionary<Assembly, ResourceDictionary>();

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
                _sources[activityInformation] = (activitiesAssemblyInformation, resourcesAssembly ?? activitiesAssembly);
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
        public Type ResolveViewModelType(Type activityType) => ResolveType(activityType, GetActivityMetadata(activityType)?.ViewModelType);

        /// <summary>The factory type that the metadata names, from the activity's assembly.</summary>
        public Type ResolveFactoryType(Type activityType) => ResolveType(activityType, GetActivityMetadata(activityType)?.DefaultFactory);

        private static Type ResolveType(Type activityType, string typeName)
            => string.IsNullOrEmpty(typeName) ? null : activityType.Assembly.GetType(typeName, false) ?? Type.GetType(typeName, false);

        /// <summary>A new instance of the activity's factory; null when the metadata names none (or no factory type).</summary>
        public IActivityFactory GetFactoryForActivityType(Type activityType, Activity parent)
            => ResolveFactoryType(activityType) is Type factoryType && typeof(IActivityFactory).IsAssignableFrom(factoryType)
                ? (IActivityFactory)Activator.CreateInstance(factoryType)
                : null;

        /// <summary>The properties that the factory asks for before it builds the activity.</summary>
        public List<object> GetRequiredValuesForActivity(IActivityFactory factoryInstance)
            => factoryInstance?.GetRequiredProperties()?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>The activity's icon, else its assembly's default icon.</summary>
        public DrawingImage GetIcon(Type activityType)
        {
            var information = GetActivityMetadata(activityType);
            return information == null ? null : GetIconByActivityTypeAndKey(activityType, information.IconKey ?? Source(information).Assembly?.DefaultActivityIconKey);
        }

        /// <summary>The icon of that key in the themed icons of the assembly that holds the activity's texts.</summary>
        public DrawingImage GetIconByActivityTypeAndKey(Type activityType, string key)
        {
            var information = GetActivityMetadata(activityType);
            if (information == null || string.IsNullOrEmpty(key) || !(Source(information).Resources is Assembly resources))
            {
                return null;
            }

            var resource = _icons.GetOrAdd(resources, LoadIcons)?[key];
            var image = resource as DrawingImage ?? ((resource as DrawingBrush)?.Drawing is Drawing drawing ? new DrawingImage(drawing) : null);
            if (image?.CanFreeze == true)
            {
                image.Freeze();
            }

            return image;
        }

        /// <summary>The activity's color, else its assembly's default color.</summary>
        public string GetColor(Type activityType)
        {
            var information = GetActivityMetadata(activityType);
            return information == null ? null : information.ActivityColor ?? Source(information).Assembly?.DefaultActivityColor;
        }

        private (ActivitiesAssemblyInformation Assembly, Assembly Resources) Source(ActivityInformation information)
            => _sources.TryGetValue(information, out var source) ? source : default;

        /// <summary>The assembly's themes/icons.xaml; null when it has none.</summary>
        private static ResourceDictionary LoadIcons(Assembly assembly)
        {
            try
            {
                _ = System.IO.Packaging.PackUriHelper.UriSchemePack;
                return new ResourceDictionary { Source = new Uri($"pack://application:,,,/{assembly.GetName().Name};component/themes/icons.xaml") };
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(e.ToString());
                return null;
            }
        }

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
