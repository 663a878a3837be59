/*
 * Turns a string into the body of a C# string literal, escaped by the CodeDOM C# provider, with
 * the surrounding quotes removed.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;

namespace UiPath.StudioCommon.CustomEntities
{
    public static class CSharpConstantHelper
    {
        public static string Escape(string columnName)
        {
            using var writer = new StringWriter();
            LazyCodeDomProvider.Value.GenerateCodeFromExpression(new CodePrimitiveExpression(columnName), writer, null);
            var literalExpression = writer.ToString();
            // Should contain quotes
            literalExpression = literalExpression.Substring(1, literalExpression.Length - 1 - 1);
            return literalExpression;
        }

        /// <summary>
        /// The provider is created once, on first use.
        /// </summary>
        private static readonly Lazy<CodeDomProvider> LazyCodeDomProvider =
            new(() => CodeDomProvider.CreateProvider("CSharp"));
    }
}
