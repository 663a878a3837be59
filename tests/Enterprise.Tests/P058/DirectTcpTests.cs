using System;
using System.Collections.Concurrent;
using EldaLio.VncSdk;
using Xunit;
using static Enterprise.Tests.P058.VncSdkFixture;

namespace Enterprise.Tests.P058
{
    [Collection(VncSdkCollection.Name)]
    public class DirectTcpTests
    {
        private const Server.Permissions ViewAndInput = Server.Permissions.View | Server.Permissions.Keyboard | Server.Permissions.Pointer;

        /// <summary>A server listening on loopback and a viewer that connects to it.</summary>
        private sealed class Session : IDisposable
        {
            public readonly Server Server = new Server(null);
            public readonly Viewer Viewer = new Viewer();
            public readonly int Port;
            public readonly DirectTcpListener Listener;
            public readonly DirectTcpConnector Connector = new DirectTcpConnector();
            public readonly System.Threading.Tasks.TaskCompletionSource<Connection> Started = Signal<Connection>(), Ended = Signal<Connection>();
            public readonly System.Threading.Tasks.TaskCompletionSource<bool> Connecting = Signal<bool>(), Connected = Signal<bool>();
            public readonly System.Threading.Tasks.TaskCompletionSource<(string, Viewer.DisconnectFlags)> Disconnected = Signal<(string, Viewer.DisconnectFlags)>();

            public Session(DirectTcpListener.Callback listenerCallback = null)
            {
                Server.SetConnectionCallback(new Server.ConnectionCallback((s, c) => Started.TrySetResult(c), (s, c) => Ended.TrySetResult(c)));
                Viewer.SetConnectionCallback(new Viewer.ConnectionCallback(
                    v => Connecting.TrySetResult(true), v => Connected.TrySetResult(true), (v, reason, flags) => Disconnected.TrySetResult((reason, flags))));
                (Listener, Port) = LoopbackPort.Bind(port => (new DirectTcpListener(port, "127.0.0.1", Server.GetConnectionHandler(), listenerCallback), port), AddressInUse);
            }

            public void Authenticate(string user, string password, Server.Permissions permissions)
            {
                Server.SetSecurityCallback(new Server.SecurityCallback(authenticateUser: (s, c, u, p) => u == user && p == password ? permissions : Server.Permissions.Zero));
            }

            public void Answer(string user, string password)
            {
                Viewer.SetAuthenticationCallback(new Viewer.AuthenticationCallback((v, needUser, needPassword) => v.SendAuthenticationResponse(true, user, password)));
            }

            public void Connect() => Connector.Connect("127.0.0.1", Port, Viewer.GetConnectionHandler());

            public void Dispose()
            {
                Connector.Dispose();
                Listener.Dispose();
                Viewer.Dispose();
                Server.Dispose();
            }
        }

        [Fact]
        public void ViewerConnects_AndExchangesMessagesAndInputWithTheServer()
        {
            using var session = new Session();
            session.Authenticate("alice", "secret", ViewAndInput);
            session.Answer("alice", "secret");
            session.Server.SetFriendlyName("desk-1");
            var name = Signal<string>();
            session.Viewer.SetServerEventCallback(new Viewer.ServerEventCallback(null, (v, n) => name.TrySetResult(n)));
            var toServer = new BlockingCollection<(Connection, byte[])>();
            var toViewer = Signal<byte[]>();
            session.Server.GetMessagingManager().SetCallback(new MessagingManager.Callback((m, sender, buffer) => toServer.Add((sender, buffer.GetData()))));
            session.Viewer.GetMessagingManager().SetCallback(new MessagingManager.Callback((m, sender, buffer) => toViewer.TrySetResult(buffer.GetData())));
            var pointer = Signal<(int, int, int)>();
            var keys = new BlockingCollection<(int, bool)>();
            session.Server.SetInputEventsCallback(new Server.InputEventsCallback(
                (s, x, y, buttons, relative) => pointer.TrySetResult((x, y, buttons)), (s, key, down) => { keys.Add((key, down)); return true; }));

            session.Connect();
            var connection = Wait(session.Started);
            Wait(session.Connected);
            Assert.True(session.Connecting.Task.IsCompleted);
            Assert.Equal("desk-1", Wait(name));
            Assert.Equal(Viewer.ConnectionStatus.Connected, session.Viewer.GetConnectionStatus());
            Assert.Equal(1, session.Server.GetConnectionCount());
            Assert.StartsWith("127.0.0.1:", session.Server.GetPeerAddress(connection));
            Assert.Equal("127.0.0.1:" + session.Port, session.Viewer.GetPeerAddress());
            Assert.Equal(ViewAndInput, session.Server.GetPermissions(connection));
            Assert.Same(session.Server.GetMessagingManager(), session.Server.GetMessagingManager());

            session.Viewer.GetMessagingManager().SendMessage(new byte[] { 1, 2, 3 }, null);
            Assert.True(toServer.TryTake(out var fromViewer, 5000));
            Assert.True(fromViewer.Item1 == connection);
            Assert.Equal(new byte[] { 1, 2, 3 }, fromViewer.Item2);
            session.Server.GetMessagingManager().SendMessage(new byte[] { 4 }, connection);
            Assert.Equal(new byte[] { 4 }, Wait(toViewer));

            session.Viewer.SendPointerEvent(10, 20, Viewer.MouseButton.Left, false);
            Assert.Equal((10, 20, 1), Wait(pointer));
            session.Viewer.SendKeyDown(Keyboard.XK_Return, 36);
            session.Viewer.SendKeyUp(36);
            Assert.True(keys.TryTake(out var down, 5000));
            Assert.True(keys.TryTake(out var up, 5000));
            Assert.Equal((Keyboard.XK_Return, true), down);
            Assert.Equal((Keyboard.XK_Return, false), up);

            // Without the keyboard permission a key is dropped; the message sent after it still arrives.
            session.Server.SetPermissions(connection, Server.Permissions.View);
            session.Viewer.SendKeyDown('a', 38);
            session.Viewer.GetMessagingManager().SendMessage(new byte[] { 5 }, null);
            Assert.True(toServer.TryTake(out _, 5000));
            Assert.Empty(keys);
        }

        [Fact]
        public void ServerDisconnect_TellsTheViewerWhyAndEndsTheConnection()
        {
            using var session = new Session();
            session.Authenticate("alice", "secret", Server.Permissions.All);
            session.Answer("alice", "secret");
            session.Connect();
            var connection = Wait(session.Started);
            Wait(session.Connected);

            session.Server.Disconnect(connection, "Maintenance", Server.DisconnectFlags.Alert);

            Assert.Equal(("ServerDisconnected", Viewer.DisconnectFlags.AlertUser), Wait(session.Disconnected));
            Assert.True(Wait(session.Ended) == connection);
            Assert.Equal(0, session.Server.GetConnectionCount());
            Assert.Equal(Viewer.ConnectionStatus.Disconnected, session.Viewer.GetConnectionStatus());
            Assert.Equal("ServerDisconnected", session.Viewer.GetDisconnectReason());
            Assert.Equal("Maintenance", session.Viewer.GetDisconnectMessage());
        }

        [Fact]
        public void WrongPassword_EndsTheConnectionBeforeItStarts()
        {
            using var session = new Session();
            session.Authenticate("alice", "secret", Server.Permissions.All);
            session.Answer("alice", "guess");
            session.Connect();
            Assert.Equal("AuthenticationFailure", Wait(session.Disconnected).Item1);
            Assert.False(session.Started.Task.IsCompleted);
            Assert.Equal(0, session.Server.GetConnectionCount());
        }

        [Fact]
        public void VncPassword_AndPeerVerification_ThenTheViewerDisconnects()
        {
            using var session = new Session();
            session.Server.SetVncAuthPassword("pw");
            session.Answer(null, "pw");
            var verified = Signal<(string, string, int)>();
            session.Viewer.SetPeerVerificationCallback(new Viewer.PeerVerificationCallback((v, hex, phrase, key) =>
            {
                verified.TrySetResult((hex, phrase, key.GetData().Length));
                v.SendPeerVerificationResponse(true);
            }));
            session.Connect();
            Wait(session.Connected);
            var (hex, phrase, keyLength) = Wait(verified);
            Assert.Matches("^([0-9a-f]{2}-){7}[0-9a-f]{2}$", hex);
            Assert.Equal(4, phrase.Split(' ').Length);
            Assert.Equal(32, keyLength);
            var connection = Wait(session.Started);
            Assert.Equal(Server.Permissions.All, session.Server.GetPermissions(connection));

            session.Viewer.Disconnect();

            Assert.Equal("ViewerDisconnected", Wait(session.Disconnected).Item1);
            Assert.True(Wait(session.Ended) == connection);
        }

        [Fact]
        public void ListenerFilter_SeesThePeerAndCanTurnItAway()
        {
            var seen = Signal<(DirectTcpListener, string, int)>();
            using var session = new Session(new DirectTcpListener.Callback((l, ip, port) => { seen.TrySetResult((l, ip, port)); return false; }));
            session.Authenticate("alice", "secret", Server.Permissions.All);
            session.Connect();
            var (listener, ip, port) = Wait(seen);
            Assert.Same(session.Listener, listener);
            Assert.Equal("127.0.0.1", ip);
            Assert.InRange(port, 1, 65535);
            Assert.Equal("ConnectionLost", Wait(session.Disconnected).Item1);
            Assert.False(session.Started.Task.IsCompleted);
        }

        [Fact]
        public void ServerConnectsOutToAListeningViewer()
        {
            using var server = new Server(null);
            using var viewer = new Viewer();
            server.SetSecurityCallback(new Server.SecurityCallback(isUserNameRequired: (s, c) => false, isPasswordRequired: (s, c) => false,
                authenticateUser: (s, c, u, p) => Server.Permissions.View));
            var started = Signal<Connection>();
            var connected = Signal<bool>();
            server.SetConnectionCallback(new Server.ConnectionCallback((s, c) => started.TrySetResult(c)));
            viewer.SetConnectionCallback(new Viewer.ConnectionCallback(connected: v => connected.TrySetResult(true)));
            int port = 0;
            using var listener = LoopbackPort.Bind(p => new DirectTcpListener(port = p, "127.0.0.1", viewer.GetConnectionHandler(), null), AddressInUse);
            using var connector = new DirectTcpConnector();
            connector.Connect("127.0.0.1", port, server.GetConnectionHandler());
            Wait(connected);
            Assert.Equal(Server.Permissions.View, server.GetPermissions(Wait(started)));
        }

        [Fact]
        public void ConnectingToAPortNobodyListensOn_FailsTheConnection()
        {
            using var viewer = new Viewer();
            var connecting = Signal<bool>();
            var disconnected = Signal<string>();
            viewer.SetConnectionCallback(new Viewer.ConnectionCallback(v => connecting.TrySetResult(true), null, (v, reason, flags) => disconnected.TrySetResult(reason)));
            using var connector = new DirectTcpConnector();
            connector.Connect("127.0.0.1", LoopbackPort.Free(), viewer.GetConnectionHandler());
            Assert.Equal("ConnectionFailed", Wait(disconnected));
            Assert.True(connecting.Task.IsCompleted);
            Assert.Equal("ConnectionFailed", viewer.GetDisconnectReason());
        }

        [Fact]
        public void ErrorPaths_ComeBackAsExceptions()
        {
            var server = new Server(null);
            var viewer = new Viewer();
            int port = 0;
            using (LoopbackPort.Bind(p => new DirectTcpListener(port = p, "127.0.0.1", server.GetConnectionHandler(), null), AddressInUse))
                Assert.Equal("AddressInUse", Assert.Throws<VncException>(() => new DirectTcpListener(port, "127.0.0.1", server.GetConnectionHandler(), null)).ErrorCode);
            using (var connector = new DirectTcpConnector())
            {
                connector.SetProxySettings(false, "http://proxy.invalid:3128");
                var e = Assert.Throws<VncException>(() => connector.Connect("127.0.0.1", port, viewer.GetConnectionHandler()));
                Assert.Equal("Error in DirectTcpConnector.Connect(): ProxyNotSupported", e.Message);
            }
            Assert.Equal("NotConnected", Assert.Throws<VncException>(() => viewer.SendClipboardText("text")).ErrorCode);
            Assert.Equal("InvalidArgument", Assert.Throws<VncException>(() => server.SetIdleTimeout(-1)).ErrorCode);
            Assert.Throws<ArgumentNullException>(() => server.SetSecurityCallback(new Server.SecurityCallback()));
            Assert.Throws<ArgumentNullException>(() => viewer.SetAuthenticationCallback(new Viewer.AuthenticationCallback()));

            var messaging = server.GetMessagingManager();
            var handler = viewer.GetConnectionHandler();
            server.Dispose();
            viewer.Dispose();
            server.Dispose();
            Assert.Throws<ObjectDisposedException>(() => server.GetConnectionCount());
            Assert.Throws<ObjectDisposedException>(() => messaging.SetCallback(null));
            Assert.Throws<ObjectDisposedException>(() => new DirectTcpListener(port, null, handler, null));
        }
    }
}
