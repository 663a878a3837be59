namespace UiPath.MobileAutomation.Models.Selectors
{
    /// <summary>
    /// A selector of a mobile element.
    /// </summary>
    public class SelectorModel
    {
    }
}
