namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// What a selection picks: an element of the screen, or a region drawn on it. The UI-automation selection
    /// names them ElementSelection and RegionSelection, and Pro shows given elements without picking.
    /// </summary>
    public enum SelectionMode
    {
        Element,
        Region,
        ElementSelection,
        RegionSelection,
        Pro,
    }
}
