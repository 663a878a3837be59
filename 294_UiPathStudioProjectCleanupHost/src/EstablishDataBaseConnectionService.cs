/*
 * Connects the host process to the database server named on its command line, through one
 * binary-serialized database adapter created at construction.
 */
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectCleanup.Host
{
    internal sealed class EstablishDataBaseConnectionService : IEstablishDataBaseConnectionService
    {
        private readonly IDataBaseAdapter _dataBaseAdaptor;

        public EstablishDataBaseConnectionService(DataBaseServerAdapter.Factory dataBaseAdaptorFactory)
        {
            // The factory registered in ServiceRegistry ignores this flag and resolves its own
            // adapter registration.
            _dataBaseAdaptor = dataBaseAdaptorFactory(useBinarySerializer:true);
        }

        public async Task Connect(ProjectCleanupCliOptions options)
        {
            // Program calls this only when the database endpoint option is non-empty.
            await _dataBaseAdaptor.ConnectToServer(options.DatabaseEndpoint, "ProjectCleanupDatabaseEndpoint");
        }
    }
}
