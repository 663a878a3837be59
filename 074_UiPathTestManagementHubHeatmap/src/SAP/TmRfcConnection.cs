/*
 * Takes a full connection string on Connect and parses it. If the shared RFC configuration has no
 * server with that Name yet, it adds one. It then records the alias as the active server and
 * connects through the base class using that alias.
 */
using System.Linq;
using Microsoft.Extensions.Options;
using SapCo2.Core;
using SapCo2.Core.Abstract;
using SapCo2.Core.Extensions;
using SapCo2.Core.Models;
using SapCo2.Wrapper.Abstract;

namespace UiPath.TestManagementHub.Heatmap.SAP;

public class TmRfcConnection : RfcConnection
{
    /// <summary>
    /// This lock object is static, so the check-then-add below runs one caller at a time across
    /// every instance that may share the same configuration object.
    /// </summary>
    private static readonly object _object = new object();
    private readonly RfcConfiguration _rfcConfiguration;
    private string _activeServer;

    public TmRfcConnection(IRfcInterop interop, IOptions<RfcConfiguration> options) : base(interop, options)
    {
        _rfcConfiguration = options.Value;
        _activeServer = string.Empty;
    }

    public string ActiveServer
    {
        get
        {
            return _activeServer;
        }
    }

    // sapServerAlias can also be a `Name` kind of ConnectionString in other words `=`-separated.
    public override void Connect(string sapServerAlias)
    {
        var server = new RfcServer();
        server.ConnectionOptions.Parse(sapServerAlias);
        server.Alias = server.ConnectionOptions.Name;

        lock (_object)
        {
            // Servers are matched by Name only. If a server with this Name is already listed, the
            // newly parsed options are dropped and the existing entry stays in use.
            if (_rfcConfiguration.RfcServers.Any(x => x.ConnectionOptions.Name == server.ConnectionOptions.Name) == false)
            {
                _rfcConfiguration.RfcServers.Add(server);
            }
        }

        // Alias was set from the parsed Name, so the base receives the same key the duplicate
        // check used.
        _activeServer = server.Alias;
        base.Connect(_activeServer);
    }
}
