namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Database Field (Select) Type used in NetSuite
    /// </summary>
    internal enum NetSuiteSelectType
    {
        /// <summary>
        /// None is the default; the other values say how a NetSuite select field has to be filled.
        /// </summary>
        None,

        /// <summary>
        /// HTML element SELECT
        /// </summary>
        Select,

        /// <summary>
        /// Popup Select - Combobox
        /// </summary>
        PopupSelect,

        /// <summary>
        /// Multi select (supporting multiple values)
        /// </summary>
        MultiSelect
    }
}
