using System.Collections.Generic;

namespace UiPath.Studio.Workflow.Shared.ActivitiesMetadata
{
    /// <summary>
    /// The activities metadata that an activities assembly embeds (its "*.ActivitiesMetadata.json").
    /// </summary>
    public class ActivitiesAssemblyInformation
    {
        public string ResourceManagerName { get; set; }

        /// <summary>The names of the resource managers that hold the activities' texts, when there are several.</summary>
        public string[] ResourceManagerNames { get; set; }

        /// <summary>The type (assembly-qualified) that registers the assembly's activities with the designer's API.</summary>
        public string DesignerRegistrationType { get; set; }

        public List<ActivityInformation> Activities { get; set; } = new List<ActivityInformation>();

        /// <summary>The color of the activities that name none.</summary>
        public string DefaultActivityColor { get; set; } = "#526069";

        /// <summary>The icon of the activities that name none.</summary>
        public string DefaultActivityIconKey { get; set; }
    }

    /// <summary>
    /// One activity of the metadata: its type, short name, view model and described properties.
    /// </summary>
    public class ActivityInformation
    {
        public string FullName { get; set; }

        public string ShortName { get; set; }

        public string DisplayNameKey { get; set; }

        public string ViewModelType { get; set; }

        /// <summary>The type (full or assembly-qualified name) of the activity's factory.</summary>
        public string DefaultFactory { get; set; }

        /// <summary>The key of the activity's icon in its package's icons.</summary>
        public string IconKey { get; set; }

        public string ActivityColor { get; set; }

        public List<PropertyInformation> Properties { get; set; }

        /// <summary>The capabilities the studio must have to offer the activity (none: always offered).</summary>
        public IReadOnlyList<string> RequiredCapabilities { get; set; }

        /// <summary>Whether the activity is offered in the toolbox.</summary>
        public bool Browsable { get; set; } = true;

        public string CategoryKey { get; set; }

        public string DescriptionKey { get; set; }

        /// <summary>The activity's kinds (such as a trigger).</summary>
        public IReadOnlyList<string> Tags { get; set; }

        /// <summary>The type argument a generic activity gets when it is added (an assembly-qualified or full type name).</summary>
        public string DefaultArgumentType { get; set; }
    }

    /// <summary>
    /// A described property; an unset flag or order means the metadata says nothing about it.
    /// </summary>
    public class PropertyInformation
    {
        public string Name { get; set; }

        public string DisplayNameKey { get; set; }

        public string PlaceholderKey { get; set; }

        public bool? IsRequired { get; set; }

        public bool IsPrincipal { get; set; }

        public bool IsVisible { get; set; }

        public int? OrderIndex { get; set; }

        public int? ColumnOrder { get; set; }
    }
}
