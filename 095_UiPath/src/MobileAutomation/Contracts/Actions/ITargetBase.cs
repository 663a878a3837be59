namespace UiPath.MobileAutomation.Contracts.Actions
{
    /// <summary>
    /// A step that acts on a target element; the recorder names the steps it creates.
    /// </summary>
    public interface ITargetBase
    {
        string DisplayName { get; set; }
    }

    /// <summary>
    /// A step whose target carries a tap offset.
    /// </summary>
    public interface ITargetOffsetable : ITargetBase
    {
    }

    /// <summary>
    /// A step that can be built from a recorded target model.
    /// </summary>
    public interface ITargetModel
    {
    }
}
