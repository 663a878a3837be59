using System.Collections.Generic;
using System.Collections.Immutable;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using System;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows
{
    internal static class Constants
    {
        /// <summary>
        /// Maps each declaration node type to the body node type it contains.
        /// </summary>
        public static readonly IImmutableDictionary<Type, Type> DeclarationNodes = new Dictionary<Type, Type>()
        {
            { typeof(MethodDeclaration), typeof(MethodBody) },
            { typeof(PropertyDeclaration), typeof(PropertyBody) },
            { typeof(OperatorDeclaration), typeof(OperatorBody) },
            { typeof(ConstructorDeclaration), typeof(ConstructorBody) },
        }.ToImmutableDictionary();

        /// <summary>
        /// The folder (under the temporary folder) where the sources of referenced assemblies' symbols are
        /// saved for the code editor to open: the same one the code analysis server uses.
        /// </summary>
        public static readonly string OmnisharpSourceSymbols = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OmnisharpSourceSymbols");
    }
}
