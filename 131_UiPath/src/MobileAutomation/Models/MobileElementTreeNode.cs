namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// A node of the tree of elements scraped from the device.
    /// </summary>
    public abstract class MobileElementTreeNode
    {
    }

    public abstract class MobileElementTreeNode<T> : MobileElementTreeNode
        where T : MobileElementTreeNode<T>
    {
        /// <summary>
        /// Null for the root.
        /// </summary>
        public T Parent { get; set; }
    }
}
