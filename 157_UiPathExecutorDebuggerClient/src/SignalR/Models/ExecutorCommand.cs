namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    /// <summary>
    /// DTO for setting command completed.
    /// </summary>
    public class ExecutorCommand
    {
        /// <summary>
        /// The command id.
        /// </summary>
        public int Id { get; set; }
    }

    /// <summary>
    /// DTO for setting command result.
    /// </summary>
    public class ExecutorCommand<T> : ExecutorCommand
    {
        /// <summary>
        /// The argument 1.
        /// </summary>
        public T Argument1 { get; set; }
    }

    /// <summary>
    /// DTO for setting command result.
    /// </summary>
    public class ExecutorCommand<T1, T2> : ExecutorCommand<T1>
    {
        /// <summary>
        /// The argument 2.
        /// </summary>
        public T2 Argument2 { get; set; }
    }
}
