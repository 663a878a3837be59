/*
 * Tells the workflow designer which variable name an Excel card scope and an Excel for-each-row
 * scope declare. Both classes follow the same path: GetVariableName(ModelItem) first checks that
 * the item's current value is the expected activity, throwing ArgumentException otherwise. It then
 * hands the cast value to an internal overload that reads the name of the body's delegate
 * argument.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business
{
    internal sealed class ExcelCardScope : CardScope
    {
        /// <summary>
        /// Names the same Body.Argument chain that the card overload below walks.
        /// </summary>
        public string VariablePropertyPath { get; } = "Body.Argument";
        public override string DefaultVariableName => ExcelApplicationCard.DefaultVariableName;

        public override string GetVariableName(ModelItem modelItem)
        {
            ValidateTypeOrThrow(modelItem);

            return GetVariableName(modelItem.GetCurrentValue() as ExcelApplicationCard);
        }

        /// <summary>
        /// Returns null when the card has no body or the body has no argument; the card itself is
        /// not null-checked.
        /// </summary>
        internal string GetVariableName(ExcelApplicationCard card)
        {
            return card.Body?.Argument?.Name;
        }

        protected override void ValidateTypeOrThrow(ModelItem modelItem)
        {
            if (!(modelItem.GetCurrentValue() is ExcelApplicationCard))
            {
                throw new ArgumentException($"Wrong type {modelItem.ItemType} expected {typeof(ExcelApplicationCard)}");
            }
        }
    }

    internal sealed class ExcelForEachScope : ForEachScope
    {
        public override string DefaultVariableName => ExcelForEachRow.RowVariableName;

        public override string GetVariableName(ModelItem modelItem)
        {
            ValidateTypeOrThrow(modelItem);

            return GetVariableName(modelItem.GetCurrentValue() as ExcelForEachRow);
        }

        internal string GetVariableName(ExcelForEachRow forEach)
        {
            // The for-each body's row variable sits in Argument1; a missing body or argument gives
            // null.
            return forEach.Body?.Argument1?.Name;
        }

        protected override void ValidateTypeOrThrow(ModelItem modelItem)
        {
            if (!(modelItem.GetCurrentValue() is ExcelForEachRow))
            {
                throw new ArgumentException($"Expected {typeof(ExcelForEachRow)} bot got {modelItem.ItemType}");
            }
        }
    }
}
