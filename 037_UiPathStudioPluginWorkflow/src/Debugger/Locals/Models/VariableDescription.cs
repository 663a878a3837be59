/*
 * Describes one entry in the debugger's locals view: its name, category, type names, value as
 * text, scoping activity and read-only flag, all settable and marked serializable.
 */
using System;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models
{
    [Serializable]
    public class VariableDescription
    {
        public string Name { get; set; }
        public VariableCategory Category { get; set; }
        public string TypeShortName { get; set; }
        public string TypeName { get; set; }
        public string Value { get; set; }

        public string ScopedActivityName { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// A null type leaves both type names null; otherwise the short name comes from
        /// FriendlyName and the full one is assembly-qualified.
        /// </summary>
        public void SetTypeName(Type type)
        {
            TypeShortName = type?.FriendlyName(false, false);
            TypeName = type?.AssemblyQualifiedName;
        }
    }
}
