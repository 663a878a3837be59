/*
 * Expands dynamic strings in string input arguments as the workflow model changes. For a property
 * change, Execute picks the property that owns the new value, or else the subject's property with
 * the changed name. For an added activity, it picks every InArgument<string> the ModelService
 * finds inside it. TryReplaceDynamicExpression acts only on literal strings: it asks the expander
 * service for a replacement and writes it back inside an edit scope.
 */
using System;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    [ExcludeFromCodeCoverage]
    internal class DynamicExpressionBehavior : ModelService_ModelChangedBehavior
    {
        private IDesignTimeExpressionExpanderService _expanderService;
        private readonly IExpressionTokenizer _tokenizer;

        public DynamicExpressionBehavior(IDesignTimeExpressionExpanderService expanderService, IExpressionTokenizer tokenizer)
        {
            _expanderService = expanderService;
            _tokenizer = tokenizer;
        }

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            // Any failure is traced and swallowed, so an expansion error does not escape into the
            // ModelChanged dispatch that called this behavior.
            try
            {
                IEnumerable<ModelProperty> propertiesToBeProcessed = null;

                if (contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.PropertyChanged)
                {
                    // Value.Source is the property that now holds the changed value; when it is
                    // missing, the property is looked up by name on the changed item instead.
                    var source = contextObject.ModelChangeInfo.Value?.Source;
                    if (source != null)
                    {
                        propertiesToBeProcessed = new[] { source };
                    }
                    else if (!string.IsNullOrWhiteSpace(contextObject.ModelChangeInfo.PropertyName))
                    {
                        var propertyToBeProcessed = contextObject.ModelChangeInfo.Subject?.Properties[contextObject.ModelChangeInfo.PropertyName];
                        if (propertyToBeProcessed != null)
                        {
                            propertiesToBeProcessed = new[] {propertyToBeProcessed};
                        }
                    }
                }
                else if (contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemAdded && contextObject.ModelChangeInfo.Value.IsActivity())
                {
                    // we check just for activities that have a string argument populated with a dynamic string, to expand it automatically

                    propertiesToBeProcessed = ((IServiceContainer)designerOwner).GetService<ModelService>().Find(contextObject.ModelChangeInfo.Value, typeof(System.Activities.InArgument<string>)).Select(mod => mod.Source).Where(p => p != null).ToArray();
                }

                if (propertiesToBeProcessed != null && propertiesToBeProcessed.Any())
                {
                    foreach (var property in propertiesToBeProcessed)
                    {
                        TryReplaceDynamicExpression(property);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
            }
        }

        /// <summary>
        /// Returns text only for constant arguments. A Literal&lt;string&gt; gives its Value
        /// directly; a VisualBasicValue&lt;string&gt; counts only if the tokenizer accepts its text
        /// as a string literal, and then the tokenizer's output is returned. Any other expression
        /// yields null, so the caller leaves it untouched.
        /// </summary>
        private string GetStringLiteralFromArgument(System.Activities.InArgument<string> argument)
        {
            // Return directly if it's a literal expression
            if (argument.Expression is System.Activities.Expressions.Literal<string> literalStringExpression)
            {
                return literalStringExpression.Value;
            }

            // Return directly if it's a VB string literal value
            if (argument.Expression is Microsoft.VisualBasic.Activities.VisualBasicValue<string> VbLiteralStringExpression &&
                _tokenizer.TryGetStringLiteral(VbLiteralStringExpression.ExpressionText, out var textWithFixedQuotes))
            {
                return textWithFixedQuotes;
            }
            return null;
        }
        
        private void TryReplaceDynamicExpression(ModelProperty property)
        {
            string originalString = null;
            if (!(property.ComputedValue is System.Activities.InArgument<string> argument))
            {
                return;
            }

            originalString = GetStringLiteralFromArgument(argument);
            if (originalString == null)
            {
                return;
            }

            string expandedString = _expanderService.GenerateDynamicString(originalString);
            // Null means the expander had nothing to offer, and equal text means nothing changed;
            // both are skipped, so no needless edit is made.
            if (expandedString == null || expandedString == originalString)
            {
                return;
            }

            // The write goes through an edit scope on the owning item and counts only once
            // Complete is called; SetValueFromString converts the text into the property's value
            // type.
            using (var scope = property.Parent.BeginEdit())
            {
                property.SetValueFromString(expandedString);
                scope.Complete();
            }
        }
    }
}
