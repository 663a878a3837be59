using System.Threading.Tasks;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// Queries the database server's index of the project's workflows: the results of a query
    /// arrive in chunks through the call's callback, and the returned task ends after the last.
    /// </summary>
    public interface IDataBaseQueryService
    {
        /// <summary>Whether the server is connected and can answer queries.</summary>
        bool IsAvailble { get; }

        Task Query<TArgs, TResult>(TArgs args, DataBaseServiceCallArgs<TResult> callArgs);
    }
}
