using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.LdapAD;
using UiPath.IdentityServer.Resources.Server;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P309
{
    // The client talks LDAP v3 through the served protocols library to a small directory written
    // for the test, listening on 127.0.0.1 at the LDAP port the client always uses (389).
    public class LdapServerTests
    {
        private static readonly byte[] JoSid = { 1, 5, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 0x50, 4, 0, 0 };

        /// <summary>
        /// Answers simple binds (one account), searches (the root entry, else the entries whose
        /// account name the filter names) and unbinds; BER encoded as RFC 4511 gives it.
        /// </summary>
        private sealed class FakeDirectory : IDisposable
        {
            private readonly TcpListener _listener = new(IPAddress.Loopback, 389);
            private readonly CancellationTokenSource _stop = new();
            public readonly List<(string Dn, Dictionary<string, byte[][]> Attributes)> Entries = new();

            public FakeDirectory()
            {
                _listener.Start();
                _ = AcceptAsync();
            }

            private async Task AcceptAsync()
            {
                while (!_stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                    catch { return; }
                    _ = Task.Run(() => Serve(client));
                }
            }

            private void Serve(TcpClient client)
            {
                using var _ = client;
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var (tag, message) = Read(stream);
                        var reader = new MemoryStream(message);
                        var (_, idBytes) = Read(reader);
                        var (opTag, op) = Read(reader);
                        var id = Tlv(0x02, idBytes);
                        if (opTag == 0x42)
                        {
                            return;
                        }

                        if (opTag == 0x60)
                        {
                            var body = new MemoryStream(op);
                            Read(body);
                            var name = Encoding.UTF8.GetString(Read(body).Value);
                            var password = Encoding.UTF8.GetString(Read(body).Value);
                            var code = name == "CORP\\svc" && password == "pw" ? 0 : 49;
                            Send(stream, id, Tlv(0x61, Result(code)));
                        }
                        else if (opTag == 0x63)
                        {
                            var body = new MemoryStream(op);
                            var baseDn = Encoding.UTF8.GetString(Read(body).Value);
                            var filter = Encoding.UTF8.GetString(op);
                            var found = baseDn == ""
                                ? new[] { ("", new Dictionary<string, byte[][]> { ["defaultNamingContext"] = new[] { Encoding.UTF8.GetBytes("DC=corp,DC=test") } }) }
                                : Entries.Where(e => filter.Contains(Encoding.UTF8.GetString(e.Attributes["sAMAccountName"][0]))).ToArray();
                            foreach (var (dn, attributes) in found)
                            {
                                var list = attributes.SelectMany(a => Tlv(0x30, Str(a.Key).Concat(Tlv(0x31, a.Value.SelectMany(v => Tlv(0x04, v)).ToArray())).ToArray())).ToArray();
                                Send(stream, id, Tlv(0x64, Str(dn).Concat(Tlv(0x30, list)).ToArray()));
                            }

                            Send(stream, id, Tlv(0x65, Result(0)));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            private static byte[] Result(int code) => Tlv(0x0A, new[] { (byte)code }).Concat(Str("")).Concat(Str("")).ToArray();

            private static byte[] Str(string value) => Tlv(0x04, Encoding.UTF8.GetBytes(value));

            private static void Send(Stream stream, byte[] id, byte[] op)
            {
                var message = Tlv(0x30, id.Concat(op).ToArray());
                stream.Write(message, 0, message.Length);
            }

            private static byte[] Tlv(byte tag, byte[] value)
            {
                var length = value.Length < 0x80
                    ? new[] { (byte)value.Length }
                    : new byte[] { 0x84, (byte)(value.Length >> 24), (byte)(value.Length >> 16), (byte)(value.Length >> 8), (byte)value.Length };
                return new[] { tag }.Concat(length).Concat(value).ToArray();
            }

            private static (byte Tag, byte[] Value) Read(Stream stream)
            {
                var tag = ReadByte(stream);
                int length = ReadByte(stream);
                if ((length & 0x80) != 0)
                {
                    var count = length & 0x7F;
                    length = 0;
                    for (var i = 0; i < count; i++)
                    {
                        length = (length << 8) | ReadByte(stream);
                    }
                }

                var value = new byte[length];
                stream.ReadExactly(value, 0, length);
                return (tag, value);
            }

            private static byte ReadByte(Stream stream)
            {
                var b = stream.ReadByte();
                return b < 0 ? throw new EndOfStreamException() : (byte)b;
            }

            public void Dispose()
            {
                _stop.Cancel();
                _listener.Stop();
            }
        }

        private static IUiPathLogger<LdapADAdapter> Logger => new UiPathLogger<LdapADAdapter>(NullLoggerFactory.Instance);

        private static LdapConfig Config(string password = "pw") => new() { DefaultDomainName = "127.0.0.1", BindDn = "CORP\\svc", BindCredentials = password };

        [Fact]
        public async Task Adapter_ValidatesItsConfigurationByBindingToTheDomain()
        {
            using var directory = new FakeDirectory();
            var adapter = new LdapADAdapter(new LdapConnectionCache(), Logger);

            await adapter.ValidateConfigurationAsync("{\"Domain\":\"127.0.0.1\",\"Username\":\"CORP\\\\svc\",\"Password\":\"pw\",\"EnableDCDiscovery\":false}");

            var error = await Assert.ThrowsAsync<ArgumentException>(() =>
                adapter.ValidateConfigurationAsync("{\"Domain\":\"127.0.0.1\",\"Username\":\"CORP\\\\svc\",\"Password\":\"wrong\",\"EnableDCDiscovery\":false}"));
            Assert.Equal(Resource.InvalidCredentials, error.Message);
        }

        [Fact]
        public async Task Client_ReadsTheNamingContextAndSearchesEntriesThatConvertToDirectoryUsers()
        {
            using var directory = new FakeDirectory();
            directory.Entries.Add(("CN=Jo Doe,OU=Staff,DC=corp,DC=test", new Dictionary<string, byte[][]>
            {
                ["objectClass"] = new[] { Encoding.UTF8.GetBytes("top"), Encoding.UTF8.GetBytes("person"), Encoding.UTF8.GetBytes("user") },
                ["sAMAccountName"] = new[] { Encoding.UTF8.GetBytes("jdoe") },
                ["name"] = new[] { Encoding.UTF8.GetBytes("Jo Doe") },
                ["givenName"] = new[] { Encoding.UTF8.GetBytes("Jo") },
                ["sn"] = new[] { Encoding.UTF8.GetBytes("Doe") },
                ["mail"] = new[] { Encoding.UTF8.GetBytes("jo@corp.test") },
                ["l"] = new[] { Encoding.UTF8.GetBytes("Berlin") },
                ["objectSid"] = new[] { JoSid }
            }));
            var domainConfig = new LdapDomainConfig("corp.test", "127.0.0.1");
            using ILdapClient client = new MsLdapClient(Config(), domainConfig, "127.0.0.1", Logger);

            await client.InitConnectionAsync();
            var entries = await client.SearchAsync<SearchResultEntry>(LdapFilterBuilder.BuildResolveByEntityNameFilter("jdoe", DirectoryEntityType.User), Constants.AttributeList, 2);

            Assert.Equal("DC=corp,DC=test", domainConfig.DefaultNameContext);
            ConvertDomain toNetbios = (string domain, out string netbios) => { netbios = domain == "corp.test" ? "CORP" : null; return netbios != null; };
            var user = entries.Single().ToDirectoryUser(toNetbios);
            Assert.Equal(("S-1-5-21-1-2-3-1104@CORP", "Jo", "Doe", "jo@corp.test", "Berlin"), (user.Identifier, user.FirstName, user.LastName, user.Email, user.City));
            Assert.Equal("CN=Jo Doe,OU=Staff,DC=corp,DC=test", user.DistinguishedName);
            Assert.Empty(await client.SearchAsync<SearchResultEntry>(LdapFilterBuilder.BuildResolveByEntityNameFilter("nobody", DirectoryEntityType.User), Constants.AttributeList, 2));
        }
    }
}
