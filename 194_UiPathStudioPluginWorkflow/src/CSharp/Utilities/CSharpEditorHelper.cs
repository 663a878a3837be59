using System;
using System.Activities;
using Microsoft.CSharp.Activities;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Builds C# expressions from their text for the designer.
    /// </summary>
    internal static class CSharpEditorHelper
    {
        /// <summary>
        /// A CSharpReference&lt;type&gt; for a location expression, else a CSharpValue&lt;type&gt;,
        /// holding the text as is; it is compiled when the workflow is validated. The context names
        /// the variables and arguments in scope where the expression is placed.
        /// </summary>
        public static ActivityWithResult CreateExpressionFromString(Type type, string expressionText, bool isLocation, ParserContext context)
        {
            var expressionType = (isLocation ? typeof(CSharpReference<>) : typeof(CSharpValue<>)).MakeGenericType(type);
            return (ActivityWithResult)Activator.CreateInstance(expressionType, expressionText);
        }
    }
}
