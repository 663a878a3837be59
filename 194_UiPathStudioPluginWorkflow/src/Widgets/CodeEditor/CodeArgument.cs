using System;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor
{
    /// <summary>
    /// Argument passed into the user-authored body, with a name and a .NET full type name.
    /// </summary>
    public sealed class CodeArgument
    {
        /// <summary>
        /// Both strings must be non-null; neither is checked for emptiness or for naming a real
        /// type, so validation is left to the code that consumes the argument.
        /// </summary>
        public CodeArgument(string name, string fullTypeName, CodeArgumentDirection direction)
        {
            Name = name ?? throw new System.ArgumentNullException(nameof(name));
            FullTypeName = fullTypeName ?? throw new System.ArgumentNullException(nameof(fullTypeName));
            Direction = direction;
        }

        public string Name { get; }

        public string FullTypeName { get; }

        public CodeArgumentDirection Direction { get; }
    }
}
