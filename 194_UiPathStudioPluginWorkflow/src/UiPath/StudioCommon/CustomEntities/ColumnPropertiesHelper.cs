using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UiPath.StudioCommon.CustomEntities
{
    internal static class ColumnPropertiesHelper
    {
        // A data column probably won't have this name so don't worry about collisions
        internal const string NoName = "NoName";
        internal const string VisualBasicLineContinuation = "_";

        /// <summary>
        /// Maps every column to a property name that is unique within the list. Columns whose names
        /// collide after ToIdentifier get suffixes 1, 2, … in column order, skipping any suffix that
        /// would repeat a name already in use. For example, "a b" and
        /// "a-b" become "a_b1" and "a_b2".
        /// </summary>
        public static Dictionary<DataColumn, string> GetCuratedPropertyNames(IReadOnlyList<DataColumn> columns)
        {
            var valueTuples = columns.Select(c => (c, ToIdentifier(c.ColumnName))).ToList();
            var propertyNames = new Dictionary<DataColumn, string>();
            var usedNames = new HashSet<string>(valueTuples.Select(t => t.Item2));
            foreach (var group in valueTuples.GroupBy(t => t.Item2))
            {
                var members = group.ToArray();

                // A lone "_" is the Visual Basic line continuation, so it is never used bare. It
                // becomes "_1" even when it is the only one.
                if (members.Length == 1 && group.Key != VisualBasicLineContinuation)
                {
                    propertyNames[members[0].Item1] = group.Key;
                    continue;
                }

                int suffix = 0;
                for (int i = 0; i < members.Length; i++)
                {
                    // Add example: `Failed` => `Failed1` and `Failed2`
                    string candidate;
                    do
                    {
                        candidate = group.Key + (++suffix).ToString();
                    }
                    while (!usedNames.Add(candidate));
                    propertyNames[members[i].Item1] = candidate;
                }
            }
            return propertyNames;
        }

        /// <summary>
        /// Every char that is not a letter or digit becomes '_', and a leading digit gets a '_'
        /// prefix. For example, "1st col" becomes "_1st_col". An empty name becomes NoName.
        /// </summary>
        internal static string ToIdentifier(string source)
        {
            if (source.Length == 0)
            {
                return NoName;
            }

            var name = new string(source.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (char.IsDigit(name[0]))
            {
                name = "_" + name;
            }

            return name;
        }
    }
}
