namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// The root of a scraped element tree.
    /// </summary>
    public class MobileElementRootNode : MobileElementTreeNode<MobileElementRootNode>
    {
    }
}
