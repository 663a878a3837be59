/*
 * Holds a command rebuilt by the joiner: its type and its full JSON text.
 */
namespace UiPath.Executor.Debugger.Client.SignalR.Models
{
    public class ReconstructedExecutorCommand
    {
        public ExecutorCommandType ExecutorCommandType { get; set; }
        public string FullJson { get; set; }
    }    
}
