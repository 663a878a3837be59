/*
 * Fluent builder: each With or Include call returns the builder so options chain, and Build
 * returns the result as one string.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces
{
    public interface ITypeDefinitionBuilderWrapper
    {
        ITypeDefinitionBuilderWrapper WithIgnoredNamespacePrefixes(IEnumerable<string> namespacePrefixes);
        ITypeDefinitionBuilderWrapper WithTypes(IEnumerable<Type> types);
        /// <summary>
        /// Flag-style options default to true when called without an argument.
        /// </summary>
        ITypeDefinitionBuilderWrapper WrapWithinNamespace(bool wrapWithinNamespace = true);
        ITypeDefinitionBuilderWrapper WithClassMembersSeparator(string classMembersSeparator);
        ITypeDefinitionBuilderWrapper WithTypeDefSeparator(string typeDefSeparator);
        ITypeDefinitionBuilderWrapper FullyQualifyNamespaces(bool fullyQualifyNamespaces = true);
        ITypeDefinitionBuilderWrapper IncludeNonPublicProperties();
        ITypeDefinitionBuilderWrapper IncludeStaticMemberTypes();
        /// <summary>
        /// The recursive argument defaults to false.
        /// </summary>
        ITypeDefinitionBuilderWrapper IncludeNestedTypes(bool recursive = false);
        ITypeDefinitionBuilderWrapper WithMaxDfsDepths(int maxDepth);
        string Build();
    }
}
