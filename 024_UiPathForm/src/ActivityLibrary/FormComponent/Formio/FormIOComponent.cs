/*
 * Minimal model of a form.io component tree, each node holding its key, type and child components,
 * plus the type names of the layout components.
 */
using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio
{
    public class FormIOComponent
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public List<FormIOComponent> Components { get; set; }

        /// <summary>
        /// Typed as object so any JSON shape for columns and rows can be held.
        /// </summary>
        public object Columns { get; set; }
        public object Rows { get; set; }
    }

    public static class FormIOLayoutComponents
    {
        public static readonly string Panel = "panel";
        public static readonly string Columns = "columns";
        public static readonly string Column = "column";
        public static readonly string Table = "table";
        public static readonly string Tabs = "tabs";
    }
}
