/*
 * Holds a workflow type as its name, namespace and assembly, and builds the two text forms used to
 * refer to it. The variable subclass adds a name and a default-value expression.
 */
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public class WorkflowVariableDefinition : WorkflowTypeDefinition
    {
        public string Name { get; set; }

        public string DefaultValueExpression { get; set; }
    }

    public class WorkflowTypeDefinition
    {
        public WorkflowTypeDefinition()
        {
        }

        /// <summary>
        /// Copies only the three type fields; a variable's name and default value are not part of
        /// the base type.
        /// </summary>
        public WorkflowTypeDefinition(WorkflowTypeDefinition source)
        {
            TypeName = source.TypeName;
            TypeNamespace = source.TypeNamespace;
            TypeAssembly = source.TypeAssembly;
        }

        /// <summary>
        /// For example, "System", "String" and "mscorlib" give "System.String, mscorlib".
        /// </summary>
        public string TypeAsText => $"{TypeNamespace}.{TypeName}, {TypeAssembly}";
        public string TypeName { get; set; }
        public string TypeNamespace { get; set; }
        public string TypeAssembly { get; set; }
        /// <summary>
        /// With the same values this gives "clr-namespace:System;assembly=mscorlib".
        /// </summary>
        public string TypeXamlNamespace => $"clr-namespace:{TypeNamespace};assembly={TypeAssembly}";
    }
}
