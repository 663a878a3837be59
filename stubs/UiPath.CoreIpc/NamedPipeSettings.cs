// Stand-in for the IPC library's named-pipe transport settings.
using System;
using System.IO.Pipes;

namespace UiPath.CoreIpc.NamedPipe
{
    public class NamedPipeSettings
    {
        public NamedPipeSettings(string pipeName) => PipeName = pipeName;

        public string PipeName { get; }
        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(40);
        public Action<PipeSecurity> AccessControl { get; set; }
    }

    public static class NamedPipeExtensions
    {
        public static ServiceHostBuilder UseNamedPipes(this ServiceHostBuilder builder, NamedPipeSettings settings)
        {
            builder.Settings = settings;
            return builder;
        }

        /// <summary>Grants the current user full control of the pipe.</summary>
        public static void AllowCurrentUser(this PipeSecurity security)
        {
            var user = System.Security.Principal.WindowsIdentity.GetCurrent().User;
            security.AddAccessRule(new PipeAccessRule(user, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
        }
    }
}
