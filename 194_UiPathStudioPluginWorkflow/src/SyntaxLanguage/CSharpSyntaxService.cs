using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.Activities;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.SyntaxLanguage
{
    /// <inheritdoc />
    public class CSharpSyntaxService : ISyntaxLanguageService
    {
        /// <summary>
        /// Format string for default value expression.
        /// </summary>
        public const string DefaultValueExpression = "default({0})";

        /// <inheritdoc />
        public IEnumerable<ImportReference> ImportReferences { get; } = Enumerable.Empty<ImportReference>();

        /// <inheritdoc />
        public StringComparison StringComparison { get; } = StringComparison.Ordinal;

        /// <inheritdoc />
        public string FormatDefaultValueExpression(Type type) => string.Format(DefaultValueExpression, type.Name);

        /// <inheritdoc />
        public string FormatDirectCast(string expression, string targetType)
            => "((" + targetType + ")" + expression + ")";

        /// <inheritdoc />
        public string FormatGenericType(string genericTypeName, params string[] argumentTypes)
            => genericTypeName + "<" + string.Join(", ", argumentTypes) + ">";

        /// <inheritdoc />
        public Type GetVariableContainerType() => typeof(CSharpValue<>);
    }
}
