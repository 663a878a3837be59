// Stand-in for the IPC library's named-pipe transport settings, and the host's pipe listener.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CoreIpc.NamedPipe
{
    public class NamedPipeSettings
    {
        public NamedPipeSettings(string pipeName) => PipeName = pipeName;

        public string PipeName { get; }
        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(40);
#if NETFRAMEWORK
        public Action<PipeSecurity> AccessControl { get; set; }
#endif
    }

    public static class NamedPipeExtensions
    {
        public static ServiceHostBuilder UseNamedPipes(this ServiceHostBuilder builder, NamedPipeSettings settings)
        {
            builder.Listener = new PipeListener(settings);
            return builder;
        }

#if NETFRAMEWORK
        /// <summary>Grants the current user full control of the pipe.</summary>
        public static void AllowCurrentUser(this PipeSecurity security)
        {
            var user = System.Security.Principal.WindowsIdentity.GetCurrent().User;
            security.AddAccessRule(new PipeAccessRule(user, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
        }
#endif
    }

    /// <summary>Each client gets a pipe instance of its own.</summary>
    internal sealed class PipeListener : Listener
    {
        private readonly NamedPipeSettings _settings;

        public PipeListener(NamedPipeSettings settings) => _settings = settings;

        public override TimeSpan RequestTimeout => _settings.RequestTimeout;

        public override async Task<Stream> AcceptAsync(CancellationToken cancellationToken)
        {
            var pipe = new NamedPipeServerStream(_settings.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                await pipe.WaitForConnectionAsync(cancellationToken);
                return pipe;
            }
            catch
            {
                pipe.Dispose();
                throw;
            }
        }
    }
}
