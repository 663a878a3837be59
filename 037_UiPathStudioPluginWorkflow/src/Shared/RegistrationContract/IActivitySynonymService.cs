using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.RegistrationContract
{
    /// <summary>
    /// Takes the other names under which the built-in activities are found in search; the
    /// predefined activities' metadata registers them for the profile.
    /// </summary>
    public interface IActivitySynonymService
    {
        /// <summary>Adds search synonyms for the activity type.</summary>
        void RegisterSynonyms(Type activityType, IEnumerable<string> synonyms);
    }
}
