namespace UiPath.ActivitiesMetadata
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text.Json.Serialization;
    using UiPath.ActivitiesMetadata.Shared;

    /// <summary>
    /// Class containing information about activity package metadatata.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ActivitiesAssemblyInformation : AssemblyInformation
    {
        /// <summary>
        /// List of information activities in this activities assembly.
        /// </summary>
        public List<ActivityInformation> Activities { get; set; } = new List<ActivityInformation>();
    }

    /// <summary>
    /// Information about an activity.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("ActivityInfo: {FullName}")]
    public class ActivityInformation
    {
        /// <summary>
        /// Static class with different types of tags
        /// </summary>
        public static class TagTypes
        {
            public const string Command = nameof(Command);
            public const string Trigger = nameof(Trigger);
            public const string Integrated = nameof(Integrated);

            public static bool HasTriggerTag(IReadOnlyList<string> tags)
            {
                if (tags is null)
                {
                    return false;
                }

                // Matches by prefix, so a tag like "Trigger.Integrated" counts as a trigger tag as
                // well as a bare "Trigger".
                return tags.Any(t => t.StartsWith(Trigger));
            }

            public static bool HasIntegratedTriggerTag(IReadOnlyList<string> tags)
            {
                // The trigger check runs first because GetTriggerType throws when no tag starts
                // with Trigger.
                return HasTriggerTag(tags) && GetTriggerType(tags) is Integrated;
            }

            public static string GetTriggerType(IReadOnlyCollection<string> tags)
            {
                // Throws when tags is null or holds no trigger tag, and only the first matching
                // tag is used.
                var t = tags.First(a => a.StartsWith(Trigger));
                // Returns the text after the first dot, so "Trigger.Integrated" gives
                // "Integrated". Without a dot IndexOf yields -1 and the whole tag comes back
                // unchanged, for example "Trigger".
                return t.Substring(t.IndexOf('.') + 1);

            }
        }

        // Activity Type Name
        [JsonIgnore]
        public string AssemblyQualifiedName { get; set; }

        public string FullName { get; set; }

        public string ShortName { get; set; }

        public string DisplayNameKey { get; set; }
        public string MandatoryParentActivityFullName { get; set; }

        /// <summary>
        /// Backwards compatible key used to support display name alias aggregation behavior.
        /// Intentionally hidden from IntelliSense so new callers prefer GetDisplayNameAliasKeysOrEmpty().
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IReadOnlyList<string> DisplayNameAliasKeys { get; set; }

        /// <summary>
        /// Null-safe accessor for compatibility with older metadata payloads.
        /// Callers should prefer this method over directly accessing DisplayNameAliasKeys.
        /// </summary>
        /// <returns>A non-null collection of display name alias keys, or an empty collection when none are defined.</returns>
        public IReadOnlyList<string> GetDisplayNameAliasKeysOrEmpty()
        {
            // Older payloads may omit the aliases, so null becomes an empty array and callers
            // never need a null check.
            return DisplayNameAliasKeys ?? Array.Empty<string>();
        }

        public string DescriptionKey { get; set; }

        public string IconKey { get; set; }

        public string CategoryKey { get; set; }

        public string ActivityColor { get; set; }

        public string ActivityNameBackgroundColor { get; set; }

        /// <summary>
        /// Has no initializer, so this stays null until assigned, unlike
        /// OrderedCategoryDisplayNameKeys.
        /// </summary>
        public List<PropertyInformation> Properties { get; set; }

        /// <summary>
        /// Defaults to true, so activities are browsable unless this is set otherwise.
        /// </summary>
        public bool Browsable { get; set; } = true;

        public string DefaultFactory { get; set; }

        public string DefaultArgumentType { get; set; }

        public List<string> OrderedCategoryDisplayNameKeys { get; set; } = new List<string>();

        public string ViewModelType { get; set; }

        /// <summary>
        /// Nullable, so unset can be told apart from an explicit false.
        /// </summary>
        public bool? RenderPropertiesAfterChildren { get; set; }

        // tags - from Comand/Trigger attributes
        public IReadOnlyList<string> Tags { get; set; } 

        public IReadOnlyList<string> RequiredCapabilities { get; set; }
    }

    /// <summary>
    /// Activity information shared for both Activities and Activity packages from custom Studio library.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AssemblyInformation
    {
        /// <summary>
        /// Used as the activity colour when an activity sets none of its own.
        /// </summary>
        public string DefaultActivityColor { get; set; } = "#526069";

        /// <summary>
        /// Default background for the activity name when none is given.
        /// </summary>
        public string DefaultActivityNameBackgroundColor { get; set; } = "#FFFFFF";

        public string AssemblyRelativePath { get; set; }

        public string DefaultActivityIconKey { get; set; }

        public string AssemblyIconKey { get; set; }

        public string ResourceManagerName { get; set; }

        public List<string> OrderedCategoryDisplayNameKeys { get; set; } = new List<string>();

        public string DesignerRegistrationType { get; set; }
        public UiAutomationWasmConfiguration WasmConfiguration { get; set; }
    }

    /// <summary>
    /// Property category information.
    /// </summary>
    public class PropertyCategoryInformation
    {
        public string Name { get; set; }

        public string DisplayNameKey { get; set; }
    }

    /// <summary>
    /// Property information.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PropertyInformation
    {
        public string Name { get; set; }

        public string DisplayNameKey { get; set; }

        public string TooltipKey { get; set; }

        public string PlaceholderKey { get; set; }

        public bool IsRequired { get; set; }

        public bool IsPrincipal { get; set; }

        public bool IsVisible { get; set; }

        public PropertyCategoryInformation Category { get; set; }

        public WidgetInformation Widget { get; set; }

        public string IconKey { get; set; }

        /// <summary>
        /// Null when no explicit order is given.
        /// </summary>
        public int? OrderIndex { get; set; }

        public int? ColumnOrder { get; set; }
    }
}

namespace UiPath.ActivitiesMetadata.Shared
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class UiAutomationWasmConfiguration
    {
        public List<string> Assemblies { get; set; }
        public string EntryPointDll { get; set; }
        public string WasmInteropType { get; set; }
    }
}
