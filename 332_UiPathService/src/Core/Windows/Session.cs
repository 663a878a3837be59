// Stands in for the robot's native session library (an outside library): the logon of a user
// without a desktop ("headless") and the options of a Remote Desktop or console session. The
// native library exists only on Windows; here a headless logon is refused.
using System;

namespace UiPath.Service.Core.Windows;

public static class Session
{
    public enum LogonLibrary
    {
        RemoteDesktop,
        CredentialProvider,
        CustomLogonUI
    }

    /// <summary>
    /// In the order of <see cref="UiPath.Models.CredentialType"/>, which is cast to it.
    /// </summary>
    public enum CREDENTIAL_TYPE
    {
        PASSWORD,
        SMARTCARD,
        NCIPHER,
        SAFENET,
        NONE
    }

    public sealed class TS_CONNECT_OPTIONS
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Depth { get; set; }
        public bool FontSmoothing { get; set; }
    }

    public sealed class TS_SMARTCARD_OPTIONS
    {
        public CREDENTIAL_TYPE CredentialType { get; set; }
        public string ReaderName { get; set; }
        public string CardName { get; set; }
        public string ContainerName { get; set; }
        public string CspName { get; set; }
    }

    /// <summary>
    /// Filled by a headless logon: the user's token, released by the logout.
    /// </summary>
    public sealed class HEADLESS_LOGIN
    {
        public IntPtr userToken;
    }

    public static void LogonUserHeadless(string userName, string domain, string password, TS_SMARTCARD_OPTIONS smartcard, bool loadProfile, HEADLESS_LOGIN login) =>
        throw new PlatformNotSupportedException("A logon without a desktop needs the robot's Windows session library.");

    public static void LogoutUserHeadless(HEADLESS_LOGIN login)
    {
    }
}
