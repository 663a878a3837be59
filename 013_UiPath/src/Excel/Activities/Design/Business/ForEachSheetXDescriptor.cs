/*
 * Gives the shared for-each designer logic the sheet variable name for ForEachSheetX loops. The
 * model item must wrap a ForEachSheetX, or ArgumentException is thrown, and the name comes from
 * the first argument of the loop body.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business
{
    internal class ForEachSheetXDescriptor : ForEachScope
    {
        public override string DefaultVariableName => UiPath.Excel.Activities.Business.ForEachSheetX.SheetVariableName;

        public override string GetVariableName(ModelItem modelItem)
        {
            ValidateTypeOrThrow(modelItem);
            // Validation has already confirmed the type, so this as cast yields a ForEachSheetX.
            return GetVariableName(modelItem.GetCurrentValue() as UiPath.Excel.Activities.Business.ForEachSheetX);
        }

        internal string GetVariableName(UiPath.Excel.Activities.Business.ForEachSheetX forEachSheetX)
        {
            // Returns null when the body or its first argument is unset.
            return forEachSheetX.Body?.Argument1?.Name;
        }

        protected override void ValidateTypeOrThrow(ModelItem modelItem)
        {
            if(modelItem.GetCurrentValue() is not UiPath.Excel.Activities.Business.ForEachSheetX)
            {
                throw new ArgumentException($"Expected {typeof(UiPath.Excel.Activities.Business.ForEachSheetX)} bot got {modelItem.ItemType}");
            }
        }
    }
}
