namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A button of the run commands that a plug-in adds beside the studio's own (run, debug): it updates its state
    /// (enabled, visible) for what is open when asked.
    /// </summary>
    public abstract class ExecutionCommandBase : ButtonDescription
    {
        public abstract void UpdateCommand();
    }

    /// <summary>
    /// The run commands that the plug-ins add.
    /// </summary>
    public interface IExecutionCommandRepository<T> where T : ExecutionCommandBase
    {
        void Add(T command);
    }

    /// <summary>
    /// A line between groups of a menu's entries.
    /// </summary>
    public class SeparatorDescription : ActionControlDescription
    {
    }
}
