/*
 * Launches the EldaLio host executable from the installation directory as a VNC server. It passes
 * the view-only flag, a protected password and the port on its command line, then waits for that
 * port to come up.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UiPath.Robot.Core;
using UiPath.Service.Api;
using UiPath.Shared;

namespace UiPath.RemoteControl.Process
{
    internal sealed class EldaLioProcess : IVncProcess
    {
        private const string ProcessName = "UiPath.RemoteControl.EldaLioHost.exe";
        private readonly IProcessControl _processControl;

        public EldaLioProcess(IProcessControl processControl)
        {
            _processControl = processControl;
        }

        public async Task<ISystemProcess> Start(RemoteControlOptions options, string password, AutoKillProcessGroup processGroup, int port)
        {
            var bin = Path.Combine(Deployment.InstallationDirectory, ProcessName);
            // The password is encrypted under the current user's data protection scope, so only
            // that user account can decrypt it; Base64 keeps it as one space-free argument.
            var encodedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);

            var process = await _processControl.Start(bin, $"{options.ViewOnly} {System.Convert.ToBase64String(encodedPassword)} {port}", processGroup);
            // If the port never becomes ready, the process is killed but is still returned to the
            // caller.
            if (!await VncUtils.WaitForVNCPort(port))
            {
                process.Kill();
            }

            return process;
        }
    }
}
