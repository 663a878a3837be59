/*
 * Runs each expression preview provider on an expression and lazily yields the non-null previews
 * in provider order.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public static class PreviewExtensions
    {
        public static IEnumerable<ExpressionPreview> GetPreviewsFor(this IEnumerable<ExpressionPreviewProvider> previewProviders, UiPathExpression expression, IReadOnlyDictionary<string, Type> context)
        {
            // A null expression yields nothing, but a null provider sequence throws once
            // enumeration begins.
            if (expression == null)
                yield break;

            foreach (var previewProvider in previewProviders)
            {
                ExpressionPreview preview = null;
                // A throwing provider is skipped silently, without tracing, and the remaining
                // providers still run.
                try
                {
                    preview = previewProvider.GetPreviewFor(expression, context);
                }
                catch (Exception)
                {
                }

                if (preview != null)
                    yield return preview;
            }
        }
    }
}
