using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// Base of a package's designer metadata: the studio profile that it registers for, and which of its
    /// activities the toolbox shows there. The Business profile shows the shared and the business-specific
    /// types; the Development profile shows all but the business-specific and the legacy types.
    /// </summary>
    public abstract class DesignerMetadataBase
    {
        /// <summary>The studio profile (<see cref="StudioProfileKeys"/>); Development unless the host sets it.</summary>
        public string Profile { get; set; } = StudioProfileKeys.Development;

        /// <summary>The assemblies whose activities the toolbox may show.</summary>
        protected abstract IEnumerable<Assembly> GetAssemblies();

        /// <summary>Activities shown only in the Business profile.</summary>
        protected abstract IEnumerable<Type> GetBusinessSpecificTypes();

        /// <summary>Activities shown in both profiles.</summary>
        protected abstract IEnumerable<Type> GetSharedTypes();

        /// <summary>Activities kept for old workflows, shown in neither profile's toolbox.</summary>
        protected abstract IEnumerable<Type> GetLegacyTypes();

        /// <summary>Every activity that can be dropped: the exported, concrete activity classes of the assemblies.</summary>
        protected IEnumerable<Type> GetAllTypes() =>
            GetAssemblies()
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => t.IsClass && !t.IsAbstract && typeof(Activity).IsAssignableFrom(t))
                .Distinct();

        /// <summary>Marks as not browsable the activities that the current profile does not show.</summary>
        protected void HideTypes(AttributeTableBuilder builder)
        {
            var shown = Profile == StudioProfileKeys.Business
                ? GetSharedTypes().Concat(GetBusinessSpecificTypes())
                : GetAllTypes().Except(GetBusinessSpecificTypes()).Except(GetLegacyTypes());

            foreach (var type in GetAllTypes().Except(shown))
            {
                builder.AddCustomAttributes(type, BrowsableAttribute.No);
            }
        }
    }
}
