/*
 * Finds every VisualBasicReference<> model item under the root item and keeps those whose parent
 * argument is not an In argument and whose parent property is browsable. Each kept item's
 * expression text is tokenized by the expression service, and the result is yielded together with
 * the model item it came from. GetAllExpressions reuses that same lazy enumeration and drops the
 * model items, so the model is scanned each time either result is enumerated.
 */
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic.Activities;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

public sealed class TokenizableOutArgumentExpressionContext : ModelItemExpressionContext
{
    private readonly IExpressionService _expressionService;

    public TokenizableOutArgumentExpressionContext(ModelItem rootItem, IExpressionService expressionService)
        : base(rootItem)
    {
        _expressionService = expressionService;
    }

    public override IEnumerable<UiPathExpressionWithModelItem> GetAllOutExpressionsAndSourceModelItems()
    {
        // With no model service, an empty collection is used and nothing is yielded.
        var referenceModelItems = _modelService?.Find(_rootItem, type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(VisualBasicReference<>)) ?? [];
        foreach (var item in referenceModelItems)
        {
            // Any direction other than In passes, so output-capable references are kept only when
            // their parent property is also browsable.
            if ((item.Parent?.ItemType).DirectionFromType() != System.Activities.ArgumentDirection.In && item.Parent.IsPropertyBrowsable())
            {
                var rawValue = item.GetCurrentValue();
                if (rawValue != null)
                {
                    var context = item.GetInScopeVariableContext();
                    if (rawValue is ITextExpression iTextExpression)
                    {
                        // Tokenizes with the variables in scope at this item and the
                        // assembly-qualified name of the type taken from the reference's generic
                        // type; a null result is skipped rather than yielded.
                        var expression = _expressionService.GetTokenizedExpression(iTextExpression.ExpressionText, context, rawValue.GetType().GetUnderlyingTypeFromGenericTypeOrDefault().AssemblyQualifiedName);
                        if (expression is not null)
                        {
                            yield return new UiPathExpressionWithModelItem
                            {
                                Expression = expression,
                                SourceModelItem = item
                            };
                        }
                    }
                }
            }
        }
    }

    public override IEnumerable<UiPathExpression> GetAllExpressions()
    {
        return GetAllOutExpressionsAndSourceModelItems().Select(e => e.Expression).OfType<UiPathExpression>();
    }
}
