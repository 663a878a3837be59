namespace UiPath.Executor.Debugger.Client.Services
{
    /// <summary>
    /// The runtime changes of a debugging session, as the later agent's registry names them; no class
    /// of this program reads or records them.
    /// </summary>
    public interface IRuntimeChangesRepository
    {
    }

    public class RuntimeChangesRepository : IRuntimeChangesRepository
    {
    }
}
