namespace UiPath.Executor.Debugger.Locals.Models
{
    /// <summary>
    /// Describes one named value of a step (an argument or a property) for the debugger's locals.
    /// </summary>
    public class LazyObjectDescription
    {
        public string Name { get; set; }
    }
}
