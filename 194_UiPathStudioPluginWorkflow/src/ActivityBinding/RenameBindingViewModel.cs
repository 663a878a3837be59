/*
 * Renames an existing binding in the whole workflow. ResetInternal works out the current binding
 * name from the target argument's expression and puts it in Name. On save, ProcessBindingName
 * looks up the old and new binding text for both the In and InOut forms. It then rewrites every
 * Argument in the workflow whose expression text contains the old text. Any failure is traced and
 * reported in a message box instead of being thrown.
 */
using System;
using System.Collections.Generic;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Services;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;

using strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public class RenameBindingViewModel : BindingNameBaseViewModel
    {
        #region Constructors
        public RenameBindingViewModel(IExpressionService expressionService, ModelItemExpressionContext container, ICommandFactory commandFactory, IActivityBindingService activityBindingService, ModelProperty targetProperty, ISimpleMessageBoxService messageBoxService) : base(container, activityBindingService, commandFactory, targetProperty)
        {
            _expressionService = expressionService;
            _messageBoxService = messageBoxService;
        }
        #endregion


        #region Public Methods
        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            var newBindingName = propertiesValues[nameof(Name)] as string;

            // Keeping the current name is always accepted, and none of the base checks run for it,
            // including the duplicate check.
            if (newBindingName == _originalExpressionName)
            {
                return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Error);
            }

            return base.ApplyRule(propertiesValues);
        }

        [ExcludeFromCodeCoverage]
        public override void ProcessBindingName(string desiredName)
        {
            // An unchanged name leaves the workflow untouched.
            if (desiredName == _originalExpressionName)
            {
                return;
            }

            try
            {
                var root = _targetProperty.Parent.Root;

                // For a generic argument property such as InArgument<string>, this gives string.
                // For a non-generic property it is null.
                var inferredType = _targetProperty.PropertyType.GenericTypeArguments?.FirstOrDefault();
                var modelService = root.GetEditingContext().Services.GetService<ModelService>();

                // Only the raw text of the old bindings is needed, because it is matched as a
                // substring. The new bindings are kept whole because DoReplacementIfNeeded also
                // reads their type name.
                var oldBindingStrInside = _activityBindingService.GetBindingExpression(_container, inferredType, _originalExpressionName, ExpressionDirection.In).RawExpression;
                var oldBindingStrInOut = _activityBindingService.GetBindingExpression(_container, inferredType, _originalExpressionName, ExpressionDirection.InOut).RawExpression;

                var newBindingInside = _activityBindingService.GetBindingExpression(_container, inferredType, desiredName, ExpressionDirection.In);
                var newBindingInOut = _activityBindingService.GetBindingExpression(_container, inferredType, desiredName, ExpressionDirection.InOut);

                // The results are copied with ToArray before the loop, since the loop sets
                // property values on the same model tree it is walking.
                var allArguments = modelService.Find(root, t => typeof(Argument).IsAssignableFrom(t));

                foreach (var itemWrapped in allArguments.ToArray())
                {
                    var itemModelProperty = itemWrapped.Source;

                    // Items with no owning property cannot be rewritten through
                    // SetValueFromString, so they are skipped. So are arguments whose expression
                    // is not text-based.
                    if (itemModelProperty == null)
                    {
                        continue;
                    }

                    var originalExpression = ((itemWrapped.GetCurrentValue() as Argument)?.Expression as ITextExpression)?.ExpressionText;
                    if (originalExpression == null)
                    {
                        continue;
                    }

                    // The In form is tried first. The InOut form is tried only when the In text is
                    // not found, so at most one form is rewritten per argument.
                    if (DoReplacementIfNeeded(itemModelProperty, originalExpression, oldBindingStrInside, newBindingInside))
                    {
                        continue;
                    }

                    DoReplacementIfNeeded(itemModelProperty, originalExpression, oldBindingStrInOut, newBindingInOut);
                }
            }
            catch (Exception ex)
            {
                // Catching here means a rename that fails partway through ends quietly inside the
                // base class's editing scope, with only the message box shown.
                ex.Trace();
                _messageBoxService.Show(strings.BindingRenameOperationFailed, strings.BindingNameDialog_Title, MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Called from the base Reset. The current expression text is tokenized against the
        /// variables in scope at the target and the expression's type, and the binding preview of
        /// the result becomes both the original name and the starting value of Name.
        /// </summary>
        protected override void ResetInternal()
        {
            var currentValue = _targetProperty.ComputedValue as Argument;
            var originalExpression = currentValue?.Expression as ITextExpression;

            var scopedArgs = ModelItemHelper.GetInScopeVariableContext(_targetProperty.Parent);
            var tokenized = _expressionService.GetTokenizedExpression(originalExpression?.ExpressionText, scopedArgs, _targetProperty.GetExpressionType()?.AssemblyQualifiedName);

            _originalExpressionName = _activityBindingService.GetBindingPreview(_container, tokenized).Preview;

            Name = _originalExpressionName;
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Returns true once a replacement has been made, which tells the caller to skip the InOut
        /// attempt. Replace rewrites every occurrence; for example, "x + OLD + OLD" becomes "x +
        /// NEW + NEW" when the old text is "OLD".
        /// </summary>
        private bool DoReplacementIfNeeded(ModelProperty targetProperty, string originalExpression, string oldBindingStr, ExpressionProviderResult newBinding)
        {
            if (originalExpression.Contains(oldBindingStr))
            {
                var replacedExpr = originalExpression.Replace(oldBindingStr, newBinding.RawExpression);

                Type targetType = null;

                // An explicit type is passed only when the whole expression was just the binding
                // and the property is not generic. The type then comes from the new binding's
                // ExpressionTypeName. In every other case null is passed.
                if (replacedExpr == newBinding.RawExpression)
                {
                    var inferredType = targetProperty.PropertyType.GenericTypeArguments?.FirstOrDefault();
                    targetType = inferredType == null ? Type.GetType(newBinding.ExpressionTypeName) : null;
                }

                targetProperty.SetValueFromString(replacedExpr, targetType, null);

                return true;
            }
            return false;
        }

        #endregion Private methods


        #region Variables

        private IExpressionService _expressionService;
        private ISimpleMessageBoxService _messageBoxService;

        private string _originalExpressionName;

        #endregion Variables
    }
}
