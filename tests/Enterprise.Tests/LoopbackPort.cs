using System;
using System.Net;
using System.Net.Sockets;

namespace Enterprise.Tests;

/// <summary>
/// Free ports of 127.0.0.1 for the tests' servers. Between finding a port free and binding it,
/// another test running at the same time (an outgoing connection, another server) can take it,
/// so a bind that finds it taken is made again on a new port.
/// </summary>
internal static class LoopbackPort
{
    /// <summary>A port that nothing listens on now.</summary>
    public static int Free()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>What bind makes on a free port; made again on a new port while it fails as taken says.</summary>
    public static T Bind<T>(Func<int, T> bind, Func<Exception, bool> taken)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return bind(Free());
            }
            catch (Exception e) when (attempt < 10 && taken(e))
            {
            }
        }
    }

    /// <summary>
    /// An HttpListener started on url, http://127.0.0.1:PORT/ and the path; each try has a new
    /// listener, as one that failed to start can't start again.
    /// </summary>
    public static HttpListener Http(out string url, string path = "")
    {
        string prefix = null;
        var listener = Bind(port =>
        {
            var http = new HttpListener();
            http.Prefixes.Add(prefix = $"http://127.0.0.1:{port}/{path}");
            http.Start();
            return http;
        }, e => e is HttpListenerException);
        url = prefix;
        return listener;
    }
}
