namespace UiPath.MobileAutomation.Enums
{
    /// <summary>
    /// The activity that a selected element is meant for.
    /// </summary>
    public enum SelectionPurpose
    {
        Tap,
        SetText,
        SetSelectedItems
    }
}
