using System.Collections.Generic;
using System.Xaml;

namespace UiPath.ActivityCompiler.Preprocessing
{
    /// <summary>
    /// Result of resolving a XAML type name; specifications that fail to resolve are collected
    /// rather than thrown.
    /// </summary>
    public class XamlTypeResolution
    {
        /// <summary>
        /// Full XamlType if resolved, otherwise default(XamlType)
        /// </summary>
        public XamlType ResolvedXamlType { get; internal set; }

        /// <summary>
        /// Type specifications that could not be resolved
        /// </summary>
        public HashSet<string> UnknownTypeSpecifications { get; private set; }

        public XamlTypeResolution()
        {
            ResolvedXamlType = default(XamlType);
            // Starts empty so callers can add to it and test Count without a null check; the set
            // drops duplicate specifications.
            UnknownTypeSpecifications = new HashSet<string>();
        }
    }
}
