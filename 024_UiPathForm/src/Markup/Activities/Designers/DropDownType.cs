namespace UiPath.Markup.Activities.Designers
{
    /// <summary>
    /// The type the schema generator builds a dropdown from when a field's options come from a list
    /// argument: no fixed options, the list fills the dropdown when the form runs.
    /// </summary>
    public enum DropDownType
    {
    }
}
