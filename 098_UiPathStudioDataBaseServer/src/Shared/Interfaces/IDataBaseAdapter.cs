using System;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;

namespace UiPath.Studio.DataBaseServer.Shared.Interfaces
{
    /// <summary>
    /// The caller's side of the database server process: it connects to (or starts) the server,
    /// hands it the project, and tells when the server process ends.
    /// </summary>
    public interface IDataBaseAdapter : IDisposable
    {
        event EventHandler OnProcessTerminated;

        /// <summary>
        /// Connects to the server at that endpoint, starting it first when this adapter owns it (else the server is
        /// another process's, such as the studio's).
        /// </summary>
        Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = false, string exeLocation = null);

        /// <summary>
        /// Loads the project (its folder and assemblies) into the server.
        /// </summary>
        Task Init(DataBaseServerInitArgs initArgs, DataBaseServiceCallArgs callArgs);

        /// <summary>
        /// The endpoint on which the server serves the workflow analyzer.
        /// </summary>
        string GetAnalyzerEndpoint();

        Task Close();
    }

    public static class DataBaseAdapterQueryExtensions
    {
        /// <summary>
        /// Runs the query on the database server that the adapter is connected to (the adapter is its query service
        /// too); the results arrive in chunks through the call's OnResultChunkReceived.
        /// </summary>
        public static Task Query<TArgs, TResult>(this IDataBaseAdapter adapter, TArgs args, DataBaseServiceCallArgs<TResult> callArgs)
        {
            if (!(adapter is IDataBaseQueryService queryService))
            {
                throw new NotSupportedException($"{adapter?.GetType().Name} does not answer queries.");
            }

            return queryService.Query(args, callArgs);
        }
    }
}
