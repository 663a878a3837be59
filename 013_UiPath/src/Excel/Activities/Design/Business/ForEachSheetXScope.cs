/*
 * Supplies the loop variable name for a ForEachSheetX activity in the designer. The default name
 * comes from the activity's constant. The current name is read from the first argument of the
 * activity's Body, after checking that the model item really wraps a ForEachSheetX.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business
{
    class ForEachSheetXScope: ForEachScope
    {
        public override string DefaultVariableName => ForEachSheetX.SheetVariableName;

        public override string GetVariableName(ModelItem modelItem)
        {
            ValidateTypeOrThrow(modelItem);
            
            return GetVariableName(modelItem.GetCurrentValue() as ForEachSheetX);
        }

        internal string GetVariableName(ForEachSheetX forEachSheetX)
        {
            // Returns null when Body or its first argument is missing. A null activity is ruled
            // out only on the ModelItem path, which validates first.
            return forEachSheetX.Body?.Argument1?.Name;
        }
        protected override void ValidateTypeOrThrow(ModelItem modelItem)
        {
            if (!(modelItem.GetCurrentValue() is ForEachSheetX ))
                throw new ArgumentException($"Expected {typeof(ForEachSheetX)} bot got {modelItem.ItemType}");
        }
    }
}
