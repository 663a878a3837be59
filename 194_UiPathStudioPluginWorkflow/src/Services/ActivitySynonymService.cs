using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.RegistrationContract;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Keeps the search synonyms registered for activity types and gives them to the activity
    /// loader; a type with none registered has an empty list.
    /// </summary>
    internal class ActivitySynonymService : IActivitySynonymService, IActivitySynonymLoader
    {
        private readonly ConcurrentDictionary<Type, List<string>> _synonyms = new ConcurrentDictionary<Type, List<string>>();

        /// <summary>Adds the synonyms the type doesn't have yet (case aside).</summary>
        public void RegisterSynonyms(Type activityType, IEnumerable<string> synonyms)
        {
            var list = _synonyms.GetOrAdd(activityType, _ => new List<string>());
            lock (list)
            {
                foreach (var synonym in synonyms.Where(s => !string.IsNullOrWhiteSpace(s)))
                {
                    if (!list.Contains(synonym, StringComparer.OrdinalIgnoreCase))
                    {
                        list.Add(synonym);
                    }
                }
            }
        }

        public List<string> GetActivitySynonyms(Type activityType)
        {
            if (activityType == null || !_synonyms.TryGetValue(activityType, out var list))
            {
                return new List<string>();
            }

            lock (list)
            {
                return list.ToList();
            }
        }
    }
}
