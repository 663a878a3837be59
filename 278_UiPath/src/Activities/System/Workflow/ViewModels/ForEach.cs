/*
 * Design-time view models for loop activities that keep an editable iterator name in step with the
 * name of the loop body's argument in the workflow model. The shared base exposes Item, a rule
 * that copies Item.Value into Body.Argument.Name when the two differ, and a validator for
 * identifier-like names. ForEachViewModel seeds Item from the model, then regenerates it whenever
 * the Values expression changes. It prefers a name suggested by an optional provider and otherwise
 * derives one from the activity's generic type argument. RepeatNumberOfTimesXViewModel seeds Item
 * the same way but shows it as an optional setting.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.Activities.System.Properties;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal class ForEachViewModel : ForEachBaseViewModel
    {
        /// <summary>
        /// Checked for null before use; without it, GetDefaultIteratorName falls back to the
        /// type-based name.
        /// </summary>
        private readonly IIteratorNameProvider _iteratorNameProvider;

        [Required]
        public DesignInArgument<IEnumerable> Values { get; set; }

        public DesignOutArgument<int> CurrentIndex { get; set; }

        [NotMappedProperty]
        [Required]
        public override DesignProperty<string> Item { get; set; }

        public ForEachViewModel(IDesignServices services) : base(services)
        {
            _iteratorNameProvider = services.GetService<IIteratorNameProvider>();
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            Item.AddValidator(ValidateItemName);
            Item.DisplayName = UiPath_System_Activities.UiPath_Metadata_ForEach_Item_DisplayName;
            Item.IsPrincipal = true;
            // Each lookup along Body, Argument and Name is null-conditional, and a non-string
            // value also yields null, so any missing link leaves the default "currentItem".
            Item.Value = ModelItem.Properties["Body"]?.Value?.Properties["Argument"]?.Value?.Properties["Name"]?.Value?.GetCurrentValue() as string ?? "currentItem";

            // Any change to the Values expression overwrites Item.Value, replacing a name the user
            // had typed.
            Values.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Values.Value))
                {
                    Item.Value = GetDefaultIteratorName();
                }
            };
        }

        private string GetDefaultIteratorName()
        {
            // Check if the IIteratorNameProvider has a name for the providing argument type
            if (Values.Value?.Expression is ITextExpression textExpression &&
                !string.IsNullOrEmpty(textExpression.ExpressionText) &&
                _iteratorNameProvider is not null)
            {
                var suggestedIteratorName = _iteratorNameProvider.GetIteratorNameFromAttribute(textExpression.ExpressionText);

                if (suggestedIteratorName is not null)
                {
                    return suggestedIteratorName;
                }
            }

            // Single() throws unless the activity's model type has exactly one generic type
            // argument, which is taken as the element type.
            return EnumeratorTypeHelper.GetIteratorNameFromType(ModelItem.ItemType.GenericTypeArguments.Single());
        }
    }

    [ExcludeFromCodeCoverage]
    internal class RepeatNumberOfTimesXViewModel : ForEachBaseViewModel
    {
        [Required]
        public DesignInArgument<int> NumberOfTimes { get; set; }

        public DesignInArgument<int> StartAt { get; set; }

        public RepeatNumberOfTimesXViewModel(IDesignServices services) : base(services)
        {
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            Item.AddValidator(ValidateItemName);
            // StartAt comes first and the iterator name second; the iterator is moved out of the
            // principal group into the Options category.
            StartAt.OrderIndex = 1;
            Item.OrderIndex = 2;
            Item.IsPrincipal = false;
            Item.Category = UiPath_System_Activities.Options;
            Item.DisplayName = UiPath_System_Activities.Activity_RepeatNumberOfTimesX_Property_CurrentIndex_Name;
            Item.Value = ModelItem.Properties["Body"]?.Value?.Properties["Argument"]?.Value?.Properties["Name"]?.Value?.GetCurrentValue() as string ?? UiPath.Core.Activities.RepeatNumberOfTimesX.CurrentItemVariableName;
        }
    }

    [ExcludeFromCodeCoverage]
    internal abstract class ForEachBaseViewModel : DesignPropertiesViewModel
    {
        [NotMappedProperty]
        public virtual DesignProperty<string> Item { get; set; }

        protected ForEachBaseViewModel(IDesignServices services) : base(services)
        {
        }

        /// <summary>
        /// The rule named "convert" runs SetValue, which is how edits to Item reach the workflow
        /// model.
        /// </summary>
        protected override void InitializeRules() =>
            Rule("convert", SetValue);

        private void SetValue()
        {
            string generatedIterator = Item.Value;

            var body = ModelItem.Properties["Body"];
            var argument = body?.Value?.Properties["Argument"]?.Value;
            var nameProperty = argument?.Properties["Name"];

            // Null when the body, argument or name property is absent; in that case the write
            // below is skipped through nameProperty?.
            string modelIterator = (string)nameProperty?.Value?.GetCurrentValue();

            // Sync only if there are differences and SetValue doesn't trigger 
            // another SetValue in the same state
            var hasDifferences = string.Equals(generatedIterator, modelIterator);
            // For example, Item "row" with model name "currentItem" writes "row"; if both are
            // "row", nothing is written.
            if (!hasDifferences)
            {
                nameProperty?.SetValue(generatedIterator);
            }
        }

        /// <summary>
        /// A valid name is non-blank, does not start with a digit and contains only letters, digits
        /// and underscores: "item_1" passes, while "1item", "my-item" and " " fail, each reported
        /// against the Item member.
        /// </summary>
        protected ValidationResult ValidateItemName(string value)
        {
            if (string.IsNullOrWhiteSpace(value) ||
                char.IsDigit(value.First()) ||
                !value.All(c => char.IsLetterOrDigit(c) || c.Equals('_')))
            {
                return new ValidationResult(UiPath_System_Activities.UiPath_Metadata_ForEach_Item_InvalidName, new[] { nameof(Item) });
            }
            return ValidationResult.Success;
        }
    }
}
