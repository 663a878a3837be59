namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// What an element lookup at a position on the device's screen is made for.
    /// </summary>
    internal class MobileSelectionContext
    {
    }
}
