/*
 * Produces form.io schema for DataTable values. The object overload walks the table's columns and
 * returns their component schemas as a bare comma-separated list with no enclosing brackets. The
 * Type overload, used when no instance is at hand, returns an empty editgrid. Columns are mapped
 * through FormioComponentFactory at depth 0 and without options.
 */
using System;
using System.Data;
using System.Text;
using UiPath.Form.ActivityLibrary.FormComponent.Factory;
using UiPath.Form.ActivityLibrary.Interface;
using Constants = UiPath.Form.ActivityLibrary.Utilities.Constants;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType
{
    public class DataTableType : FormComponentBase
    {
        public override string GetSchema(object obj, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            // The check is on the exact runtime type, so a DataTable subclass yields an empty
            // string, and obj must not be null.
            if (obj.GetType() != typeof(DataTable))
            {
                return string.Empty;
            }
            var componentsBuilder = new StringBuilder();
            var dataTable = (DataTable)obj;
            var columns = dataTable.Columns;

            foreach (DataColumn column in columns)
            {
                // Example: columns Name of String and Age of Int32, when both are supported, give
                // a text schema and a number schema joined by a comma.
                if ((Constants.SupportedDataTypes.Contains(column.DataType.Name))) 
                {
                    var type = column.DataType;                    
                    var formIoComponent = FormioComponentFactory.GetComponent(type);
                    if (formIoComponent != null)
                    {
                        componentsBuilder.Append(formIoComponent.GetSchema(null, column.ColumnName, column.ColumnName, isReadOnly, 0));
                        componentsBuilder.Append(",");
                    }
                }
                //if the column is newly added and has no data and hasn't added a default value, then only default type option is string
                //we've to handle it separately since we won't able to get the column type as string
                else if (column.DataType == typeof(object) && dataTable.Rows.Count > 0 && dataTable.Rows[0][column].GetType() == typeof(string))
                {
                    // An object-typed column is treated as text only when the first row's cell is
                    // a string; a DBNull cell or an empty table skips the column.
                    var formIoComponent = FormioComponentFactory.GetComponent(typeof(string));
                    if (formIoComponent != null)
                    {
                        componentsBuilder.Append(formIoComponent.GetSchema(null, column.ColumnName, column.ColumnName, isReadOnly, 0));
                        componentsBuilder.Append(",");
                    }
                }
            }

            // Trailing commas are trimmed, and a table with no mappable columns gives an empty
            // string.
            return componentsBuilder.ToString()?.TrimEnd(',');
        }

        public override string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            // Without an instance there are no columns, so the grid has an empty components array
            // and is set to redraw on data.
            return GetEmptyEditGrid(label, key, isReadOnly);
        }

        private string GetEmptyEditGrid(string label, string key, bool isReadOnly)
        {
            return @"{""label"": """ + label + @""",""key"":""" + key + @""",""type"": ""editgrid"",""input"": true,""redrawOn"": ""data"",""disabled"":" + isReadOnly.ToString()?.ToLower() + @",""components"": []}";
        }
    }
}
