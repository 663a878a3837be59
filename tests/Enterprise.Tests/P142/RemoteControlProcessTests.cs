using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UiPath.RemoteControl.Process;
using UiPath.Robot.Core;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P142
{
    public class RemoteControlProcessTests
    {
        private sealed class StartedProcess : ISystemProcess
        {
            public bool Killed { get; private set; }
            public void Kill() => Killed = true;
        }

        private sealed class RecordingProcessControl : IProcessControl
        {
            public string FileName { get; private set; }
            public string Arguments { get; private set; }
            public AutoKillProcessGroup Group { get; private set; }
            public StartedProcess Process { get; } = new StartedProcess();

            public Task<ISystemProcess> Start(string fileName, string arguments, AutoKillProcessGroup processGroup)
            {
                FileName = fileName;
                Arguments = arguments;
                Group = processGroup;
                return Task.FromResult<ISystemProcess>(Process);
            }
        }

        [Fact]
        public async Task WebsocatRelaysTheTunnelToTheLocalPort()
        {
            var control = new RecordingProcessControl();
            var group = new AutoKillProcessGroup();
            var options = new RemoteControlOptions { TunnelUri = new Uri("wss://tunnel.example/session/7") };

            var process = await new WebsocatProcess(control).Start(options, group, 5905);

            Assert.Same(control.Process, process);
            Assert.Same(group, control.Group);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "..", "robotube-websocat"), control.FileName);
            Assert.Equal("--binary --exit-on-eof wss://tunnel.example/session/7 tcp:127.0.0.1:5905", control.Arguments);
        }

        [Fact]
        public async Task VncPortWaitEndsWhenTheHostListensAndFailsWhenNoneDoes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                Assert.True(await VncUtils.WaitForVNCPort(port, TimeSpan.FromSeconds(2)));
            }
            finally
            {
                listener.Stop();
            }

            Assert.False(await VncUtils.WaitForVNCPort(port, TimeSpan.FromMilliseconds(500)));
        }

        private static byte[] Decrypt(byte[] encoded)
        {
            using var des = DES.Create();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.None;
            // The bytes 1 to 8, each with its bits reversed.
            des.Key = new byte[] { 0x80, 0x40, 0xC0, 0x20, 0xA0, 0x60, 0xE0, 0x10 };
            using var decryptor = des.CreateDecryptor();
            return decryptor.TransformFinalBlock(encoded, 0, encoded.Length);
        }

        [Fact]
        public void VncPasswordIsOneDesBlockOfTheFirstEightCharacters()
        {
            var shortPassword = VncPasswordEncoder.GetRfbEncodedPassword("abc");
            var longPassword = VncPasswordEncoder.GetRfbEncodedPassword("secret-password");

            Assert.Equal(8, shortPassword.Length);
            Assert.Equal(Encoding.ASCII.GetBytes("abc").Concat(new byte[5]), Decrypt(shortPassword));
            Assert.Equal(Encoding.ASCII.GetBytes("secret-p"), Decrypt(longPassword));
            Assert.Equal(VncPasswordEncoder.GetRfbEncodedPassword("secret-p"), longPassword);
        }
    }
}
