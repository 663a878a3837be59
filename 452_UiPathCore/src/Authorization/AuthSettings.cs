/*
 * Plain settings holders for external sign-in. All of them share an Enabled flag; one subclass
 * adds Google client credentials and the other adds a Windows domain and an auto-login flag.
 */
namespace UiPath.Core.Authorization
{
    public class AuthSettings
    {
        public bool Enabled { get; set; }
    }

    public class GoogleAuthSettings : AuthSettings
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }

    public class WindowsAuthSettings : AuthSettings
    {
        public string Domain { get; set; }

        public bool AutoLogin { get; set; }
    }

}
