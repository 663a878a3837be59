namespace UiPath.MobileAutomation.Models.Selectors
{
    /// <summary>
    /// One tag of a selector, such as "mbl".
    /// </summary>
    public class SelectorTagModel
    {
        public SelectorTagModel(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; }
    }
}
