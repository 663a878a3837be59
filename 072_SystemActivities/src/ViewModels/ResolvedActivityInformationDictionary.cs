/*
 * Indexes localized property metadata by activity full name, built once from resolved activity
 * entries. Entries without properties are skipped, and properties with a null or empty name are
 * left out. When names repeat, the later entry replaces the earlier one, both for properties
 * within an activity and for activities with the same full name. The indexer returns an empty
 * dictionary for unknown activities rather than null.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace System.Activities.ViewModels
{
    internal class ResolvedActivityInformationDictionary
    {
        private readonly Dictionary<string, IReadOnlyDictionary<string, LocalizedPropertyInformation>> _data =
            new Dictionary<string, IReadOnlyDictionary<string, LocalizedPropertyInformation>>();

        internal ResolvedActivityInformationDictionary(IEnumerable<ActivityMetadataHelper.ResolvedActivityInformation> information)
        {
            foreach (var activity in information)
            {
                var properties = activity?.Information?.Properties;
                if (properties == null)
                {
                    continue;
                }

                var localizedPropertyInformations = new Dictionary<string, LocalizedPropertyInformation>();
                foreach (var property in properties)
                {
                    if (!string.IsNullOrEmpty(property.Name))
                    {
                        // Each property keeps the resource manager of the file its activity came
                        // from, so its text resolves against that file's resources.
                        var localizedProperty = new LocalizedPropertyInformation(property, activity.ResourceManager);
                        localizedPropertyInformations[property.Name] = localizedProperty;
                    }
                }

                // A null FullName would make this dictionary assignment throw
                // ArgumentNullException.
                _data[activity.Information.FullName] = localizedPropertyInformations;
            }
        }

        public IReadOnlyDictionary<string, LocalizedPropertyInformation> this[string activityFullName]
        {
            get
            {
                _data.TryGetValue(activityFullName, out var dict);
                // The shared empty instance lets callers enumerate the result without a null
                // check.
                return dict ?? ImmutableDictionary<string, LocalizedPropertyInformation>.Empty;
            }
        }
    }
}
