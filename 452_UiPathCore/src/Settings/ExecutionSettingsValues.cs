/*
 * Holds execution setting values in a dictionary whose keys ignore case, built from other
 * dictionaries or merged with them.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    public class ExecutionSettingsValues
    {
        public Dictionary<string, object> DynamicProperties { get; set; }

        public ExecutionSettingsValues()
        {
            DynamicProperties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Copies the given entries into the case-insensitive dictionary instead of keeping the
        /// given instance.
        /// </summary>
        public ExecutionSettingsValues(Dictionary<string, object> fromDictionary)
            : this()
        {
            //merge dictionary from parsing json with dynamic properties dictionary
            // only if the json String of Execution Settings was not null
            if (fromDictionary != null)
            {
                MergeWith(fromDictionary);
            }
        }

        /// <summary>
        /// Later values win. Keys that differ only in case collapse into one entry, and the first
        /// spelling is kept. For example, merging {tracinglevel: Error} over {TracingLevel: Trace}
        /// leaves TracingLevel set to Error. A null argument changes nothing.
        /// </summary>
        public void MergeWith(Dictionary<string,object> overridingDictionary)
        {
            if (overridingDictionary == null)
            {
                return;
            }

            foreach (var dictionaryElement in overridingDictionary)
            {
                DynamicProperties[dictionaryElement.Key] = dictionaryElement.Value;
            }
        }
    }
}
