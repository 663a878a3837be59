namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    /// <summary>
    /// Indicates the button displayed by MessageBox
    /// </summary>
    internal enum MessageBoxButtonType
    {
        /// <summary>
        /// Custom is the first member and so the default value, separate from the standard Yes, No
        /// and Cancel buttons.
        /// </summary>
        Custom,
        Yes,
        No,
        Cancel
    }
}
