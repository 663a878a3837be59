using Microsoft.Win32;
using UiPath.BrowserInvocation.Installer;
using Xunit;

namespace Enterprise.Tests.P369
{
    public class InstallerActionsTests
    {
        private const string ProtocolKey = @"Software\Classes\UiPath-Web";

        private static string Command()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ProtocolKey + @"\shell\open\command"))
                return (string)key?.GetValue("");
        }

        [Fact]
        public void Community_install_registers_the_protocol_handler_for_the_user_and_uninstall_removes_it()
        {
            var actions = new BrowserInvocationCustomActions();
            try
            {
                actions.OnInstall(@"C:\Studio", true);

                using (var key = Registry.CurrentUser.OpenSubKey(ProtocolKey))
                {
                    Assert.Equal("URL: UiPath Protocol", key.GetValue(""));
                    Assert.Equal("", key.GetValue("URL Protocol"));
                }
                Assert.Equal(@"""C:\Studio\Robot JS Add-on\UiPath.RobotWebAccess.exe"" ""%1""", Command());

                new BrowserInvocationCustomActions().OnUpdate(@"D:\Studio\", true);
                Assert.Equal(@"""D:\Studio\Robot JS Add-on\UiPath.RobotWebAccess.exe"" ""%1""", Command());

                actions.OnUninstall(@"D:\Studio", true);
                Assert.Null(Registry.CurrentUser.OpenSubKey(ProtocolKey));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(ProtocolKey, false);
            }
        }
    }
}
