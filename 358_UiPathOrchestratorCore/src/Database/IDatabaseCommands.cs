using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Database
{
    /// <summary>
    /// Commands run against the database of the current unit of work; the data access layer
    /// implements them.
    /// </summary>
    public interface IDatabaseCommands
    {
        /// <summary>
        /// Takes a named lock that is held until the current transaction ends, so every writer
        /// that asks for the same name runs one at a time.
        /// </summary>
        Task LockTransactionAsync(string lockName);
    }
}
