/*
 * Loads the activity metadata JSON embedded in the assembly that contains SwitchFactory. It keeps
 * only the entries whose type resolves in the given system assembly and is not excluded for the
 * project's target framework. Portable projects exclude the collection activities, Sequence and
 * Assign, and other targets also exclude Switch<> and TryCatch. Filtering runs once in the
 * constructor, and Metadata holds the result.
 */
using System;
using System.Activities.Statements;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System.Text.Json;
using UiPath.PackageActivitiesMetadata.Factories;
using UiPath.Shared;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public sealed class SystemActivitiesMetadataReader
    {
        private const string ResourceName = "UiPath.PackageActivitiesMetadata.Resources.ActivitiesMetadata.json";

        private readonly ICollection<Type> _allFrameworksExceptedTypes = new HashSet<Type>()
        {
            typeof(AddToCollection<>),
            typeof(ClearCollection<>),
            typeof(RemoveFromCollection<>),
            typeof(ExistsInCollection<>),
            typeof(Sequence),
            typeof(Assign),
        };

        private readonly ICollection<Type> _windowsOnlyExceptedTypes = new HashSet<Type>()
        {
            typeof(Switch<>),
            typeof(TryCatch),
        };

        public SystemActivitiesMetadataReader(Assembly systemAssembly, TargetFramework projectTargetFramework)
        {
            // Both assemblies must be set before GetMetadata, which reads the resource from one
            // and resolves types in the other.
            MetadataAssembly = typeof(SwitchFactory).Assembly;
            SystemAssembly = systemAssembly;
            Metadata = GetMetadata(projectTargetFramework);
        }

        public Assembly MetadataAssembly { get; }

        public Assembly SystemAssembly { get; }

        public ActivitiesAssemblyInformation Metadata { get; }

        private ActivitiesAssemblyInformation GetMetadata(TargetFramework projectTargetFramework)
        {
            using var resourceStream = MetadataAssembly.GetManifestResourceStream(ResourceName);
            using var resourceReader = new StreamReader(resourceStream);
            // Case-insensitive matching lets differently cased JSON keys bind to the model's
            // properties.
            var assembly = JsonSerializer.Deserialize<ActivitiesAssemblyInformation>(resourceReader.ReadToEnd(), new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true
            });    
            // The activity list is replaced by the filtered copy, so rejected entries are gone
            // from Metadata.
            assembly.Activities = assembly.Activities.Where(a => IsAccepted(NormalizeType(a), projectTargetFramework)).ToList();
            return assembly;
        }

        /// <summary>
        /// The type is looked up by its full name in the system assembly. An entry whose name is
        /// not found there gives null, which IsAccepted rejects.
        /// </summary>
        private Type NormalizeType(ActivityInformation activity) =>
            ActivityHelper.NormalizeActivityType(SystemAssembly.GetType(activity.FullName));

        private bool IsAccepted(Type activityType, TargetFramework projectTargetFramework)
        {
            if (activityType == null)
            {
                return false;
            }

            var exceptedTypes = projectTargetFramework == TargetFramework.Portable
                ? _allFrameworksExceptedTypes
                : _allFrameworksExceptedTypes.Concat(_windowsOnlyExceptedTypes);

            // Generic types are compared by their open definition, so for example
            // AddToCollection<int> matches AddToCollection<> and is rejected.
            return !exceptedTypes.Contains(activityType.IsGenericType ? activityType.GetGenericTypeDefinition() : activityType);
        }
    }
}
