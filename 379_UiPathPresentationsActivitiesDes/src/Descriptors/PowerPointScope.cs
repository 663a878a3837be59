/*
 * Reads the variable name of a PowerPoint application scope from its model item, after checking
 * that the item wraps such a scope.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Presentations.Activities.Design.Descriptors
{
    internal sealed class PowerPointScope : CardScope
    {
        /// <summary>
        /// Evaluates to "Body.Argument".
        /// </summary>
        public string VariablePropertyPath => $"{nameof(PowerPointApplicationScope.Body)}.{nameof(PowerPointApplicationScope.Body.Argument)}";
        public override string DefaultVariableName => PowerPointApplicationScope.DefaultVariableName;
        /// <summary>
        /// Throws ArgumentException for any other activity type, so the cast after validation
        /// succeeds.
        /// </summary>
        public override string GetVariableName(ModelItem modelItem)
        {
            ValidateTypeOrThrow(modelItem);

            return GetVariableName(modelItem.GetCurrentValue() as PowerPointApplicationScope);
        }
        
        /// <summary>
        /// Returns null when Body or its Argument is missing; card itself must not be null.
        /// </summary>
        internal string GetVariableName(PowerPointApplicationScope card) => card.Body?.Argument?.Name;
        protected override void ValidateTypeOrThrow(ModelItem modelItem)
        {
            var obj = modelItem.GetCurrentValue();
            if (obj is not PowerPointApplicationScope)
            {
                throw new ArgumentException($"Wrong type {modelItem.ItemType} expected {typeof(PowerPointApplicationScope)}");
            }
        }
    }
}
