/*
 * A host service proxy bound to an endpoint derived from a connection id; releasing it hands that
 * id back to the connection manager.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Newtonsoft.Json;

namespace UiPath.Vision.Hosting.Service
{
    internal class LocalHostServiceProxy : HostServiceProxy
    {
        private readonly Guid _id;
        private readonly LocalHostConnectionManager _connectionManager;

        internal LocalHostServiceProxy(Guid id, LocalHostConnectionManager connectionManager)
            : base(ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), id))
        {
            _id = id;
            _connectionManager = connectionManager;
        }

        protected override void Release()
        {
            base.Release();

            // Runs after the base cleanup, so the id is marked available only once its channel and
            // factory have been shut.
            _connectionManager.RegisterAvailableConnection(_id);
        }
    }
}
