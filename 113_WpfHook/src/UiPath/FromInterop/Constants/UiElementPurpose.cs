namespace UiPath.FromInterop.Constants
{
    /// <summary>
    /// What an element is wanted for; the values follow the interop ElementPurpose constants.
    /// </summary>
    public enum UiElementPurpose
    {
        Default = 0,
        GetText = 1,
        WindowOnly = 2,
        SelectItem = 3,
        ActiveX = 4,
        Check = 5,
        Click = 6,
        DataScrape = 7,
        WriteText = 8,
    }
}
