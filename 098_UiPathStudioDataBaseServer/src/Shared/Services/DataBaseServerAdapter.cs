// Stand-in for the database server process (the program that parses a project's workflows into
// its database and answers queries over them), which is not in the sources: this client of it
// answers as a machine without that server. Nothing connects, the server never counts as
// available, and each query completes without results.
using System;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    public sealed class DataBaseServerAdapter : IDataBaseAdapter, IDataBaseQueryService
    {
        /// <summary>An adapter whose messages are sent binary-serialized (as the server's side expects) or not.</summary>
        public delegate DataBaseServerAdapter Factory(bool useBinarySerializer);

        public DataBaseServerAdapter(bool useBinarySerializer = false)
        {
            UseBinarySerializer = useBinarySerializer;
        }

        public bool UseBinarySerializer { get; }

        public event EventHandler OnProcessTerminated
        {
            add { }
            remove { }
        }

        public bool IsAvailble => false;

        public Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = true, string exeLocation = null) => Task.CompletedTask;

        public Task Init(DataBaseServerInitArgs initArgs, DataBaseServiceCallArgs callArgs) => Task.CompletedTask;

        public string GetAnalyzerEndpoint() => null;

        public Task Query<TArgs, TResult>(TArgs args, DataBaseServiceCallArgs<TResult> callArgs) => Task.CompletedTask;

        public Task Close() => Task.CompletedTask;

        public void Dispose()
        {
        }
    }
}
