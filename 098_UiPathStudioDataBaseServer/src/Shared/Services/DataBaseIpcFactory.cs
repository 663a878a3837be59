// Stand-in for the IPC side of the database server's client (the database server process is not in
// the sources; see DataBaseServerAdapter): its contract and callback contract, and the factory that
// would start that process and connect to it. There is no server program to start, so no proxy is made.
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Ipc;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    public interface IDataBaseIpcService : IIpcHandshake
    {
    }

    public interface IDataBaseIpcCallback
    {
    }

    public interface IDataBaseIpcFactory : IIpcFactory<IDataBaseIpcService, IDataBaseIpcCallback>
    {
    }

    public sealed class DataBaseIpcFactory : IDataBaseIpcFactory
    {
        public Task<IDataBaseIpcService> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true) =>
            Task.FromResult<IDataBaseIpcService>(null);

        public void ShutDownProxy()
        {
        }

        public void Dispose()
        {
        }
    }
}
