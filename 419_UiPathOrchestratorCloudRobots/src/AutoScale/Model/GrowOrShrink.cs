namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    /// <summary>
    /// Grow or shrink
    /// </summary>
    public enum GrowOrShrink
    {
        /// <summary>
        /// The number of machines is the same as the workload
        /// </summary>
        Level,

        /// <summary>
        /// The number of machines based on workload is grater then the actually number of machines.
        /// </summary>
        Grow,

        /// <summary>
        /// The number of desired machines is less than the actual machines running machines
        /// </summary>
        Shrink
    }
}
