/*
 * Supplies the Visual Basic pieces used to generate expressions: an extra namespace import,
 * case-insensitive name comparison, text templates for default values, casts and generic types,
 * and VisualBasicValue<> as the expression container type. For example, FormatGenericType("List",
 * "String", "Int32") yields "List(Of String, Int32)" and FormatDirectCast("x", "Int32") yields
 * "DirectCast(x, Int32)".
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.SyntaxLanguage
{
    /// <inheritdoc />
    public class VisualBasicSyntaxService : ISyntaxLanguageService
    {
        /// <summary>
        /// Holds one import, the Microsoft.VisualBasic namespace from the assembly of the same
        /// name; ImportReferences returns this set itself.
        /// </summary>
        private readonly HashSet<ImportReference> _languageSpecificImports = new HashSet<ImportReference>
        {
             new ImportReference
             {
                Namespace = "Microsoft.VisualBasic",
                Assembly = "Microsoft.VisualBasic"
             }
        };

        /// <inheritdoc />
        public IEnumerable<ImportReference> ImportReferences => this._languageSpecificImports;

        /// <inheritdoc />
        public StringComparison StringComparison { get; } = StringComparison.OrdinalIgnoreCase;

        /// <inheritdoc />
        public string FormatDefaultValueExpression(Type type) => "Nothing";

        /// <inheritdoc />
        public string FormatDirectCast(string expression, string targetType)
            => "DirectCast(" + expression + ", " + targetType + ")";

        /// <inheritdoc />
        public string FormatGenericType(string genericTypeName, params string[] argumentTypes)
            => genericTypeName + "(Of " + string.Join(", ", argumentTypes) + ")";

        /// <inheritdoc />
        public Type GetVariableContainerType() => typeof(VisualBasicValue<>);
    }
}
