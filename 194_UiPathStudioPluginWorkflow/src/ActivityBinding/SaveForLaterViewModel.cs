/*
 * View model for a dialog that binds a property to a new named Out-direction expression.
 * ProcessBindingName asks the binding service for an expression matching the desired name and the
 * property's element type, then writes it to the property. ResetInternal proposes a starting name
 * built from the property name and the owner's display name, with disallowed identifier characters
 * removed.
 */
using System;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public class SaveForLaterViewModel : BindingNameBaseViewModel
    {
        public SaveForLaterViewModel(ModelItemExpressionContext container, IActivityBindingService activityBindingService, ICommandFactory commandFactory, ModelProperty targetProperty)
            : base(container, activityBindingService, commandFactory, targetProperty)
        {
        }

        public override void ProcessBindingName(string desiredName)
        {
            try
            {
                // For a generic property type this is the first type argument, such as string for
                // a type with one string argument. It is null when the type is not generic.
                var containingType = _targetProperty.PropertyType.GenericTypeArguments?.FirstOrDefault();
                var expressionProviderResult = _activityBindingService.GetBindingExpression(_container, containingType, desiredName, ExpressionDirection.Out);
                // When no type with that name can be found, this returns null instead of throwing,
                // and the value is set with a null type.
                var expressionType = Type.GetType(expressionProviderResult.ExpressionTypeName, false);
                _targetProperty.SetValueFromString(expressionProviderResult.RawExpression, expressionType);
            }
            catch (Exception ex)
            {
                // Failures are traced and swallowed, so the dialog closes normally. The property
                // is left unchanged if the failure came before the value was set.
                ex.Trace();
            }
        }

        protected override void ResetInternal()
        {
            // A missing DisplayName property or value is formatted as an empty string.
            var suggestedName = string.Format(strings.BindingNameDialog_DefaultFormat, _targetProperty.Name, _targetProperty.Parent.Properties["DisplayName"]?.Value?.GetCurrentValue() ?? string.Empty);
            foreach (char reservedChar in _disallowedIdentifierChars)
            {
                suggestedName = suggestedName.Replace($"{reservedChar}", string.Empty);
            }
            Name = suggestedName;
        }
    }
}
