/*
 * Tells the component model that a current-row handle converts to any type it is assignable to, or
 * to DataTable.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace UiPath.Excel
{
    internal class CurrentRowQuickHandleTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType.IsAssignableFrom(typeof(CurrentRowQuickHandle)) || destinationType == typeof(DataTable);
        }
    }
}
