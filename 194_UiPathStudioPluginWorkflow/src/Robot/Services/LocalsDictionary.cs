/*
 * Groups local values by kind, with each kind mapping names to string values. Both constructors
 * store an inner dictionary for each kind they handle, so the Variables, Properties and Arguments
 * accessors find an entry instead of throwing on a missing key.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    internal class LocalsDictionary : Dictionary<LocalValueType, Dictionary<string, string>>
    {
        public LocalsDictionary(IDictionary<LocalValueType, Dictionary<string, string>> dictionary) :
            base(dictionary)
        {
            // Adds an empty dictionary for every LocalValueType value the copied source lacks, so
            // a lookup by any kind finds an entry.
            foreach (LocalValueType type in Enum.GetValues(typeof(LocalValueType)))
            {
                if (!ContainsKey(type))
                {
                    this[type] = new Dictionary<string, string>();
                }
            }
        }

        public LocalsDictionary(Dictionary<string, string> variables = null, Dictionary<string, string> properties = null,
            Dictionary<string, string> arguments = null)
        {
            // Null arguments become empty dictionaries; non-null ones are stored by reference, so
            // later changes by the caller show through here.
            this[LocalValueType.Variable] = variables ?? new Dictionary<string, string>();
            this[LocalValueType.Property] = properties ?? new Dictionary<string, string>();
            this[LocalValueType.Argument] = arguments ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> Variables => this[LocalValueType.Variable];
        public Dictionary<string, string> Properties => this[LocalValueType.Property];
        public Dictionary<string, string> Arguments => this[LocalValueType.Argument];
    }
}
