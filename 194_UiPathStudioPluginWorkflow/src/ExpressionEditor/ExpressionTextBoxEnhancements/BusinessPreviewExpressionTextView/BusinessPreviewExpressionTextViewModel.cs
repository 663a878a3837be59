/*
 * Builds the preview shown in place of an expression by asking IExpressionService for previews of
 * a piece of text. The bound value is first reduced to that text plus an optional type name. Text
 * expressions give their expression text and the assembly-qualified name from their generic type.
 * Literals give their ToString text, with strings wrapped in quotes. Any other activity gives its
 * own quoted type name and no type. The first preview the service returns is used. Otherwise, or
 * after any exception, which is traced, the base view model produces the preview.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.MVVM;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessPreviewExpressionTextView
{
    public class BusinessPreviewExpressionTextViewModel : SimpleExpressionTextViewModel
    {
        private IExpressionService _service;
        public BusinessPreviewExpressionTextViewModel(TextualExpressionEditor editor, IExpressionService service) : base(editor)
        {
            _service = service;
        }
        
        protected override ExpressionPreview GetTextRepresentationAndIconBrushName(ModelItem value, IReadOnlyDictionary<string, Type> context)
        {
            try
            {
                string expressionText = null;
                string type = null;
                var itemValue = value?.GetCurrentValue();
                if (itemValue is ITextExpression expression)
                {
                    expressionText = expression.ExpressionText;
                    type = expression.GetType().GetUnderlyingTypeFromGenericTypeOrDefault().AssemblyQualifiedName;
                }
                else if (itemValue is ActivityWithResult arg)
                {
                    var t = arg.GetType();
                    // The raw-generic check matches a Literal<T> of any T, not just the closed
                    // types tested below.
                    if (TypeHelper.IsSubclassOfRawGeneric(typeof(Literal<>), t))
                    {
                        expressionText = arg.ToString();
                        if (arg is Literal<string> literal)
                        {
                            if (literal.Value != null)
                            {
                                // For example, a Literal<string> holding abc becomes "abc", with
                                // the quotes included, so the service receives it as
                                // string-literal text.
                                expressionText = "\"" + literal.Value + "\"";
                            }
                            else
                            {
                                // A null string literal returns an empty preview directly,
                                // skipping both the service and the base fallback.
                                return new SimpleExpressionPreview();
                            }
                        }
                        type = t.GetUnderlyingTypeFromGenericTypeOrDefault().AssemblyQualifiedName;
                    }
                    else
                    {
                        // Here the type stays null, so the service is asked about the quoted type
                        // name alone.
                        expressionText = "\"" + arg.GetType().AssemblyQualifiedName + "\"";
                    }
                }

                if (expressionText != null)
                {
                    // A null result and an empty sequence both fall through to the base preview.
                    var preview = _service.GetPreviewsFor(expressionText, context, type)?.FirstOrDefault();
                    if (preview != null)
                    {
                        return preview;
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
            return base.GetTextRepresentationAndIconBrushName(value, context);
        }
    }
}
