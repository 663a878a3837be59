namespace UiPath.Core.Activities
{
    /// <summary>
    /// Settings shared by the activities of the process: the selector strategy of the last element
    /// picked on screen, which the next pick starts from.
    /// </summary>
    public static class Settings
    {
        public static SelectorStrategy UIStrategy { get; set; } = SelectorStrategy.DEFAULT;
    }
}
