using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Ipc;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// The database server's contract: it loads the project, answers queries (their arguments and results travel
    /// binary-serialized) and names the endpoint of its workflow analyzer.
    /// </summary>
    public interface IDataBaseIpcService : IIpcHandshake
    {
        Task<bool> Init(DataBaseServerInitArgs initArgs);

        /// <summary>The results of the query: a list of the query's result type, or nothing.</summary>
        Task<BinaryValue> Query(BinaryValue args, CancellationToken cancellationToken);

        Task<string> GetAnalyzerEndpoint();

        /// <summary>Ends the server.</summary>
        Task<bool> Close();
    }

    public interface IDataBaseIpcCallback
    {
    }

    public interface IDataBaseIpcFactory : IIpcFactory<IDataBaseIpcService, IDataBaseIpcCallback>
    {
    }

    /// <summary>
    /// Connects to the database server on a pipe, first starting its program (beside this assembly, or the one given)
    /// when the caller owns the server.
    /// </summary>
    public sealed class DataBaseIpcFactory : IpcFactoryBase<IDataBaseIpcService, IDataBaseIpcCallback>, IDataBaseIpcFactory
    {
        public const string ServerAppName = "UiPath.Studio.DataBaseServer.Host.exe";

        public DataBaseIpcFactory(string friendlyName, IDataBaseIpcCallback callback, IProcessObserver processObserver, IFileSystem fileSystem)
            : base(friendlyName, callback, processObserver, fileSystem)
        {
        }

        protected override string AppName => ServerAppName;

        protected override string FormatArguments(string endpoint) => $"-e {endpoint}";
    }

    /// <summary>The database server's IPC host: it serves the database contract on a named pipe.</summary>
    public sealed class DataBaseIpcServer : IpcServerBase<IDataBaseIpcService, IDataBaseIpcCallback>
    {
        public DataBaseIpcServer(IDataBaseIpcService service) : base(service)
        {
        }
    }
}
