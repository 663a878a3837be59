using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Ipc;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// The client of the database server: it connects to the server's pipe (starting the server first when it owns it),
    /// hands it the project and asks it the queries; the server's end is told through OnProcessTerminated.
    /// </summary>
    public sealed class DataBaseServerAdapter : IDataBaseAdapter, IDataBaseQueryService, IProcessObserver
    {
        /// <summary>An adapter whose messages are sent binary-serialized (as the server's side expects) or not.</summary>
        public delegate DataBaseServerAdapter Factory(bool useBinarySerializer);

        private IDataBaseIpcFactory _factory;
        private IDataBaseIpcService _server;
        private string _analyzerEndpoint;

        public DataBaseServerAdapter(bool useBinarySerializer = false)
        {
            UseBinarySerializer = useBinarySerializer;
        }

        public bool UseBinarySerializer { get; }

        public event EventHandler OnProcessTerminated;

        public bool IsAvailble => _server != null;

        private IDataBaseIpcService Server => _server ?? throw new InvalidOperationException("The database server is not connected.");

        public async Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = false, string exeLocation = null)
        {
            _factory?.Dispose();
            _factory = new DataBaseIpcFactory(friendlyName, null, this, new FileSystem());
            _server = await _factory.CreateProxy(endPoint, exeLocation, ownsServerInstance)
                ?? throw new InvalidOperationException($"No database server answers on the pipe '{endPoint}'.");
            _analyzerEndpoint = await _server.GetAnalyzerEndpoint();
        }

        public Task Init(DataBaseServerInitArgs initArgs, DataBaseServiceCallArgs callArgs) => Server.Init(initArgs);

        public string GetAnalyzerEndpoint() => _analyzerEndpoint;

        public async Task Query<TArgs, TResult>(TArgs args, DataBaseServiceCallArgs<TResult> callArgs)
        {
            var results = (await Server.Query(args.ToBinaryValue(), callArgs?.CancellationToken ?? default)).Unwrap<List<TResult>>();
            if (results?.Count > 0)
            {
                callArgs?.OnResultChunkReceived?.Invoke(results);
            }
        }

        public async Task Close()
        {
            var server = _server;
            _server = null;
            if (server != null)
            {
                await server.Close();
            }

            _factory?.ShutDownProxy();
        }

        public void HandleProcessTerminated()
        {
            _server = null;
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _factory?.Dispose();
        }
    }
}
