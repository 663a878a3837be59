/*
 * Reads activity metadata JSON embedded as manifest resources in an assembly and turns each
 * activity entry into text the designer can show. GetActivitiesAssemblyInformation picks every
 * manifest resource whose name ends in "ActivitiesMetadata.json" and deserializes it into
 * ActivitiesAssemblyInformation. It then asks an IResourceManagerFactory for one composite
 * resource manager per file and yields each activity paired with that manager.
 * LocalizedInformation and its subclasses later turn keys such as DisplayNameKey into text through
 * the paired manager, and show the key itself when nothing resolves it. A resource manager that
 * fails to load is dropped, so the remaining ones still serve lookups.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.ActivitiesMetadata.Shared;

namespace System.Activities.ViewModels
{
    public class ActivityMetadataHelper
    {
        [ExcludeFromCodeCoverage]
        [DebuggerDisplay("ActivityInfo: {FullName}")]
        public class ActivityInformation
        {
            /// <summary>
            /// JsonIgnore keeps this out of the metadata JSON in both directions, so it stays null
            /// unless code sets it after deserialization.
            /// </summary>
            [JsonIgnore]
            public string AssemblyQualifiedName { get; set; }

            public string FullName { get; set; }

            public string ShortName { get; set; }

            public string DisplayNameKey { get; set; }

            /// <summary>
            /// The initializer survives deserialization when the JSON omits the property, so
            /// entries are browsable unless they explicitly say false.
            /// </summary>
            public bool Browsable { get; set; } = true;

            public string MandatoryParentActivityFullName { get; set; }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public IReadOnlyList<string> DisplayNameAliasKeys { get; set; }

            /// <summary>
            /// Gives callers an empty list instead of null, so they can enumerate without a null
            /// check.
            /// </summary>
            public IReadOnlyList<string> GetDisplayNameAliasKeysOrEmpty() => DisplayNameAliasKeys ?? Array.Empty<string>();

            public string DescriptionKey { get; set; }

            public string IconKey { get; set; }

            public string CategoryKey { get; set; }

            public List<string> OrderedCategoryDisplayNameKeys { get; set; } = new List<string>();

            public string ActivityColor { get; set; }

            public string ActivityNameBackgroundColor { get; set; }

            public List<PropertyInformation> Properties { get; set; }

            public string DefaultFactory { get; set; }

            public string DefaultArgumentType { get; set; }

            public string ViewModelType { get; set; }

            /// <summary>
            /// Internal, so System.Text.Json with default options neither reads nor writes it; it
            /// has to be filled in code.
            /// </summary>
            internal Assembly DesignTimeAssembly { get; set; }

            public bool? RenderPropertiesAfterChildren { get; set; }

            public IReadOnlyList<string> Tags { get; set; }

            public IReadOnlyList<string> RequiredCapabilities { get; set; }

            public bool IsAdvanced { get; set; }

            public bool IsPreview { get; set; }

            public string HelpUrlTemplate { get; set; }

            public IReadOnlyList<string> CompatibleProjectTypes { get; set; }

            public static class TagTypes
            {
                /// <summary>
                /// Each constant equals its own identifier, e.g. Trigger is "Trigger".
                /// </summary>
                public const string Command = nameof(Command);
                public const string Trigger = nameof(Trigger);
                public const string Integrated = nameof(Integrated);

                /// <summary>
                /// True when any tag starts with "Trigger", so "Trigger" and "Trigger.Integrated"
                /// both match; a null list gives false rather than throwing.
                /// </summary>
                public static bool HasTriggerTag(IReadOnlyList<string> tags)
                {
                    if (tags == null)
                    {
                        return false;
                    }

                    return tags.Any(t => t.StartsWith(Trigger));
                }

                public static bool HasIntegratedTriggerTag(IReadOnlyList<string> tags)
                    => HasTriggerTag(tags) && GetTriggerType(tags) == Integrated;

                /// <summary>
                /// Takes the first tag starting with "Trigger" and returns the text after its first
                /// '.'. For "Trigger.Integrated" this gives "Integrated"; for a bare "Trigger",
                /// IndexOf gives -1, so Substring(0) returns "Trigger". With no matching tag, First
                /// throws InvalidOperationException, so callers should check HasTriggerTag first.
                /// </summary>
                public static string GetTriggerType(IReadOnlyCollection<string> tags)
                {
                    var tag = tags.First(a => a.StartsWith(Trigger));
                    return tag.Substring(tag.IndexOf('.') + 1);
                }
            }
        }

        [ExcludeFromCodeCoverage]
        [DebuggerDisplay("AdditionalTypeCacheInfo: {LegacyDesignerActivities}")]
        public class AdditionalTypeCacheInfo
        {
            /// <summary>
            /// A new instance is built on every access, so one holder adding to its list never
            /// changes another's.
            /// </summary>
            internal static AdditionalTypeCacheInfo Default => new AdditionalTypeCacheInfo
            {
                LegacyDesignerActivities = new List<ActivityInformation>(),
            };

            public List<ActivityInformation> LegacyDesignerActivities { get; set; } = new List<ActivityInformation>();
        }

        [ExcludeFromCodeCoverage]
        public class AssemblyInformation
        {
            public string AssemblyRelativePath { get; set; }

            public string DefaultActivityIconKey { get; set; }

            public string AssemblyIconKey { get; set; }

            /// <summary>
            /// Default colors used when the metadata JSON omits them.
            /// </summary>
            public string DefaultActivityColor { get; set; } = "#526069";

            public string DefaultActivityNameBackgroundColor { get; set; } = "#FFFFFF";

            public string ResourceManagerName { get; set; }

            public string[] ResourceManagerNames { get; set; }

            public string DesignerRegistrationType { get; set; }

            public UiAutomationWasmConfiguration WasmConfiguration { get; set; }

            public List<string> OrderedCategoryDisplayNameKeys { get; set; } = new List<string>();

            /// <summary>
            /// The plural array wins over the single name, and the single name is wrapped in a
            /// one-item array. Null means no names were given; the caller then creates no resource
            /// manager and keys are shown unchanged.
            /// </summary>
            public string[] GetFinalResourceManagerNames()
            {
                if (ResourceManagerNames != null)
                {
                    return ResourceManagerNames;
                }

                if (ResourceManagerName != null)
                {
                    return new string[] { ResourceManagerName };
                }

                return null;
            }
        }

        [ExcludeFromCodeCoverage]
        public class ActivitiesAssemblyInformation : AssemblyInformation
        {
            public List<ActivityInformation> Activities { get; set; } = new List<ActivityInformation>();

            public AdditionalTypeCacheInfo AdditionalTypeCacheInfo { get; set; } = AdditionalTypeCacheInfo.Default;
        }

        public class PropertyCategoryInformation
        {
            public string Name { get; set; }

            public string DisplayNameKey { get; set; }
        }

        [ExcludeFromCodeCoverage]
        public class PropertyInformation
        {

            public string Name { get; set; }

            public string DisplayNameKey { get; set; }

            public string TooltipKey { get; set; }

            public string PlaceholderKey { get; set; }

            public bool IsRequired { get; set; }

            public bool IsRequiredHandledByActivity { get; set; }

            public bool IsPrincipal { get; set; }

            public bool IsVisible { get; set; }

            public PropertyCategoryInformation Category { get; set; }

            public WidgetInformation Widget { get; set; }
            
            public string IconKey { get; set; }

            public int? OrderIndex { get; set; }

            public int? ColumnOrder { get; set; }
        }

        public class WidgetInformation
        {
            public string Type { get; set; }

            public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
        }

        public static class ActivitiesMetadataConstants
        {
            /// <summary>
            /// Matches the suffix GetActivitiesAssemblyInformation uses to select manifest
            /// resources.
            /// </summary>
            public const string ActivitiesMetadataFileName = "ActivitiesMetadata.json";
        }

        internal interface IResourceManager
        {
            string GetString(string key);
        }

        /// <summary>
        /// Pairs an activity entry with the resource manager built from the same JSON file;
        /// ResourceManager is null when that file named no resource managers.
        /// </summary>
        internal record ResolvedActivityInformation
        {
            public ActivityInformation Information { get; init; }

            public IResourceManager ResourceManager { get; init; }
        }

        internal class DefaultResourceManagerFactory : IResourceManagerFactory
        {
            /// <summary>
            /// Stateless, so one shared instance serves every caller.
            /// </summary>
            public static readonly IResourceManagerFactory Instance = new DefaultResourceManagerFactory();

            /// <summary>
            /// Builds one ResourceManager per name in the given order. Each is probed with a lookup
            /// so that missing or unreadable resources fail here and are skipped, rather than
            /// failing later. When every name fails, the composite is empty and returns null for
            /// every key.
            /// </summary>
            public IResourceManager Create(string[] resourceManagerNames, Assembly assembly)
            {
                var managers = new List<IResourceManager>();

                foreach (var resourceManagerName in resourceManagerNames)
                {
                    // dispose not needed, see the source code of ResourceManager
                    try
                    {
                        var resourceManager = new ResourceManager(resourceManagerName, assembly);

                        // The returned value is discarded; the call only forces the resource set
                        // to load so failures surface inside the try.
                        resourceManager.GetString("#__bogus_key__#");
                        managers.Add(new ResourceManagerWrapper(resourceManager));
                    }
                    catch
                    {
                        // ignore - the activityMetadata.json file might be out of sync with the assembly or the assembly is a false positive json file
                    }
                }

                // Lookups try the managers in name order, so an earlier name wins when several
                // define the same key.
                return new CompositeResourceManager(managers);
            }
        }

        internal class ResourceManagerWrapper : IResourceManager
        {
            private readonly ResourceManager _resourceManager;

            public ResourceManagerWrapper(ResourceManager resourceManager)
            {
                _resourceManager = resourceManager;
            }

            /// <summary>
            /// ResourceManager.GetString(key) resolves against the current UI culture and returns
            /// null for an unknown key.
            /// </summary>
            public string GetString(string key) => _resourceManager.GetString(key);
        }

        internal class CompositeResourceManager : IResourceManager
        {
            private readonly IReadOnlyCollection<IResourceManager> _managers;

            public CompositeResourceManager(IEnumerable<IResourceManager> managers)
            {
                // Copied once, so a lazy sequence is not re-enumerated on every lookup.
                _managers = managers.ToList();
            }

            /// <summary>
            /// Returns the first non-null value in manager order, or null when no manager has the
            /// key or there are no managers.
            /// </summary>
            public string GetString(string key)
            {
                foreach (var manager in _managers)
                {
                    var value = manager.GetString(key);
                    if (value != null)
                    {
                        return value;
                    }
                }

                return null;
            }
        }

        internal interface IResourceManagerFactory
        {
            IResourceManager Create(string[] resourceManagerNames, Assembly assembly);
        }

        /// <summary>
        /// An iterator, so nothing is read until the result is enumerated, and each enumeration
        /// reads and parses the resources again. Every activity from one JSON file shares that
        /// file's single resource manager.
        /// </summary>
        internal static IEnumerable<ResolvedActivityInformation> GetActivitiesAssemblyInformation(Assembly assembly, IResourceManagerFactory resourceManagerFactory)
        {
            foreach (var manifestName in assembly.GetManifestResourceNames().Where(name => name.EndsWith("ActivitiesMetadata.json")))
            {
                // The stream and reader are disposed when the iteration moves to the next resource
                // or stops.
                using var stream = assembly.GetManifestResourceStream(manifestName);
                if (stream == null)
                {
                    continue;
                }

                using var reader = new StreamReader(stream);
                var content = reader.ReadToEnd();
                // Case-insensitive binding lets "fullName" and "FullName" fill the same property.
                // Malformed JSON throws JsonException, which is not caught here and reaches
                // whoever enumerates.
                var assemblyInfo = JsonSerializer.Deserialize<ActivitiesAssemblyInformation>(content,
                    new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true,
                    });
                // A JSON document that is just null deserializes to null and is skipped.
                if (assemblyInfo == null)
                {
                    continue;
                }

                var resourceManagerNames = assemblyInfo.GetFinalResourceManagerNames();
                // The factory is called once per metadata file, not once per activity.
                var resourceManager = resourceManagerNames == null ? null : resourceManagerFactory.Create(resourceManagerNames, assembly);

                // The cast gives both sides of ?? a common type, so an explicit "activities": null
                // yields no items instead of throwing.
                foreach (var info in (IList<ActivityInformation>)assemblyInfo.Activities ?? Array.Empty<ActivityInformation>())
                {
                    yield return new ResolvedActivityInformation
                    {
                        Information = info,
                        ResourceManager = resourceManager,
                    };
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public abstract class LocalizedInformation
        {
            private readonly IResourceManager _resourceManager;

            internal LocalizedInformation(IResourceManager resourceManager)
            {
                _resourceManager = resourceManager;
            }

            /// <summary>
            /// A null key gives null. With no manager, or when the manager returns null, the key
            /// itself is returned. Example: DisplayNameKey "X_Name" with no matching resource
            /// displays as "X_Name".
            /// </summary>
            protected virtual string Translate(string key) => key == null ? null : _resourceManager?.GetString(key) ?? key;
        }
    }

    [ExcludeFromCodeCoverage]
    public class LocalizedPropertyCategoryInformation : ActivityMetadataHelper.LocalizedInformation
    {
        private readonly ActivityMetadataHelper.PropertyCategoryInformation _categoryInformation;

        internal LocalizedPropertyCategoryInformation(
            ActivityMetadataHelper.PropertyCategoryInformation categoryInformation,
            ActivityMetadataHelper.IResourceManager resourceManager)
            : base(resourceManager)
        {
            _categoryInformation = categoryInformation;
        }

        public string Name => _categoryInformation.Name;

        /// <summary>
        /// Resolved on every read through the shared manager, so the result follows the current UI
        /// culture at read time.
        /// </summary>
        public string DisplayName => Translate(_categoryInformation.DisplayNameKey);
    }

    [ExcludeFromCodeCoverage]
    public class LocalizedPropertyInformation : ActivityMetadataHelper.LocalizedInformation
    {
        private readonly ActivityMetadataHelper.PropertyInformation _property;

        internal LocalizedPropertyInformation(ActivityMetadataHelper.PropertyInformation property, ActivityMetadataHelper.IResourceManager resourceManager)
             : base(resourceManager)
        {
            _property = property;

            if (property.Category != null)
            {
                // The category uses the same resource manager as its property; Category stays null
                // when the metadata gives none.
                Category = new LocalizedPropertyCategoryInformation(property.Category, resourceManager);
            }
        }

        public bool IsRequired => _property.IsRequired;

        public bool IsPrincipal => _property.IsPrincipal;

        public bool IsVisible => _property.IsVisible;

        public string Name => _property.Name;

        /// <summary>
        /// Like Tooltip, this is translated on each access rather than cached.
        /// </summary>
        public string DisplayName => Translate(_property.DisplayNameKey);

        public string Tooltip => Translate(_property.TooltipKey);

        public LocalizedPropertyCategoryInformation Category { get; }

        public ActivityMetadataHelper.WidgetInformation Widget => _property.Widget;
    }
}
