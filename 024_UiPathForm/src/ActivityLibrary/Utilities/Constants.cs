using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.Utilities
{
    /// <summary>
    /// Names the form library shares: the argument-name suffixes that carry list data for another
    /// field, the types a grid column may have, and Form.io schema markers.
    /// </summary>
    public static class Constants
    {
        /// <summary>"X_dropdownList" holds the options of field X.</summary>
        public const string DropdownListSuffix = "_dropdownList";

        /// <summary>"X_dropdownParent" names the field whose value picks X's options.</summary>
        public const string DropdownListParentSuffix = "_dropdownParent";

        /// <summary>"X_selectBoxes" holds the choices of field X shown as select boxes.</summary>
        public const string SelectBoxesSuffix = "_selectBoxes";

        public static readonly List<string> ReservedSuffixKeywordList = new List<string> { DropdownListSuffix, DropdownListParentSuffix, SelectBoxesSuffix };

        /// <summary>Type names (Type.Name) that become grid columns.</summary>
        public static readonly List<string> SupportedDataTypes = new List<string> { "String", "Int32", "Int64", "Single", "Double", "Boolean", "DateTime" };

        /// <summary>Nested classes deeper than this get no grid.</summary>
        public const int AllowedSchemaGenerationDepthLevel = 2;

        public const string DefaultFormTheme = "Default";

        public const string FormioDataGridType = "datagrid";
        public const string FormioEditGridType = "editgrid";
        public const string FormioComponentsDisplay = "\"components\":[";
        public const string FormioComponentsInsertLocationString = "\"components\":[";

        public const string SubmitButtonKey = "submit";
        public const string SubmitButtonLabel = "Submit";
    }
}
