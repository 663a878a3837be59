/*
 * Ties the column-header assistant to CreatePivotTableXv2. Range is the linked property and
 * HasHeaders the second linked property.
 */
using System;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business
{
    internal class CreatePivotTableXAssistant : ColumnHeaderExpressionAssistant
    {
        public override string LinkPropertyName { get; } = nameof(CreatePivotTableXv2.Range);
        public override string LinkProperty2Name { get; } = nameof(CreatePivotTableXv2.HasHeaders);
        protected override Type AssociatedType { get; } = typeof(CreatePivotTableXv2);
    }
}
