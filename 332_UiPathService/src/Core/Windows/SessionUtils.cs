/*
 * Turns a user credential and session settings into the arguments used to log on a Windows
 * session, and reads logon timeouts from environment variables. BuildArgsForSession chooses the
 * logon library, rejects smartcards outside the credential provider, fills screen options, and
 * adds password or smartcard details by credential type. For smartcards, UpdateCSPName fills a
 * missing crypto provider name on the shared settings object and may change the credential type to
 * match that name. Each timeout is read once when the class is first used and falls back to its
 * default when the variable is unset or not a whole number of seconds.
 */
using System;
using System.Diagnostics;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Core.Properties;
using UiPath.Shared;

namespace UiPath.Service.Core.Windows;

/// <summary>
/// Plain bag of logon values; Password holds the password or smartcard PIN as an ordinary string.
/// </summary>
public class ArgsForSession
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Domain { get; set; }
    public Session.LogonLibrary LogonLibrary { get; set; }
    public Session.TS_CONNECT_OPTIONS ConnectOptions { get; set; }
    public Session.TS_SMARTCARD_OPTIONS Smartcard { get; set; }
    public bool Elevated { get; set; }
}

public static class SessionUtils
{
    /// <summary>
    /// Specifies the longest an onsession or onconnect worker can block before is considered stall.
    /// </summary>
    public static TimeSpan LogonTimeout { get; } = GetTimeout("UIPATH_SESSION_TIMEOUT", TimeSpan.FromSeconds(60));
    /// <summary>
    /// Same lookup as LogonTimeout but with a 180-second default, for example
    /// UIPATH_PIP_SESSION_TIMEOUT=300 gives five minutes.
    /// </summary>
    public static TimeSpan PiPLogonTimeout { get; } = GetTimeout("UIPATH_PIP_SESSION_TIMEOUT", TimeSpan.FromSeconds(180));

    public static ArgsForSession BuildArgsForSession(this IUserCredential credential, SessionSettings settings)
    {
        // Remote desktop is the default; console logins use the credential provider or the custom
        // logon UI depending on settings.
        var library = Session.LogonLibrary.RemoteDesktop;

        if (settings.LoginToConsole)
        {
            library = settings.UseCredentialProvider ? Session.LogonLibrary.CredentialProvider : Session.LogonLibrary.CustomLogonUI;
        }

        // Smartcards need the credential provider, so a smartcard credential without
        // LoginToConsole and UseCredentialProvider both set throws here.
        if (credential is SmartcardCredential && library != Session.LogonLibrary.CredentialProvider)
        {
            throw new InvalidOperationException(Resources.Robot_InvalidSmartCardUsage);
        }

        var usernameDomain = new ArgsForSession
        {
            UserName = credential.User.UserName,
            Domain = credential.User.Domain ?? Environment.MachineName,
            LogonLibrary = library,
            // Always force elevation when required
            Elevated = settings.RunElevated,
            ConnectOptions = new Session.TS_CONNECT_OPTIONS
            {
                Width = settings.ResolutionWidth,
                Height = settings.ResolutionHeight,
                Depth = settings.ResolutionDepth,
                FontSmoothing = settings.FontSmoothing,
            }
        };

        // Credentials of any other type leave Smartcard at its default and Password null.
        switch (credential)
        {
            case PasswordCredential p:
                usernameDomain.Smartcard = new Session.TS_SMARTCARD_OPTIONS
                {
                    CredentialType = Session.CREDENTIAL_TYPE.PASSWORD,
                };
                usernameDomain.Password = p.Password.ToUnsecureString();
                break;

            case SmartcardCredential s:
                var smartcardSettings = settings.SmartcardSettings;
                // This call can write a default CspName into settings.SmartcardSettings, so it
                // must run before CspName is copied below.
                var csp = UpdateCSPName(smartcardSettings, s.CredentialType);
                usernameDomain.Smartcard = new Session.TS_SMARTCARD_OPTIONS
                {
                    CredentialType = csp,
                    ReaderName = smartcardSettings.ReaderName,
                    CardName = smartcardSettings.CardName,
                    ContainerName = smartcardSettings.ContainerName,
                    CspName = smartcardSettings.CspName
                };
                usernameDomain.Password = s.Pin.ToUnsecureString();
                break;
        }

        return usernameDomain;
    }

    private static readonly string CSPSmartCard = "Microsoft Base Smart Card Crypto Provider";
    private static readonly string CSPnCipher = "nCipher Security World Key Storage Provider";
    private static readonly string CSPSafeNet = "LCS Key Storage Provider";

    /// <summary>
    /// The credential type is cast by numeric value; for example SMARTCARD with an empty provider
    /// name gets the Microsoft base provider, while SMARTCARD with "LCS Key Storage Provider"
    /// becomes SAFENET.
    /// </summary>
    private static Session.CREDENTIAL_TYPE UpdateCSPName(SmartcardSettings smartcardSettings, CredentialType credentialType)
    {
        var csp = (Session.CREDENTIAL_TYPE)credentialType;
        if (string.IsNullOrEmpty(smartcardSettings.CspName))
        {
            switch (csp)
            {
                case Session.CREDENTIAL_TYPE.SMARTCARD:
                    smartcardSettings.CspName = CSPSmartCard;
                    break;
                case Session.CREDENTIAL_TYPE.NCIPHER:
                    smartcardSettings.CspName = CSPnCipher;
                    break;
                case Session.CREDENTIAL_TYPE.SAFENET:
                    smartcardSettings.CspName = CSPSafeNet;
                    break;
            }
        }
        // For SMARTCARD the name was filled above if empty, so CspName is never null in these
        // comparisons.
        if (csp == Session.CREDENTIAL_TYPE.SMARTCARD)
        {
            if (smartcardSettings.CspName.Equals(CSPnCipher, StringComparison.OrdinalIgnoreCase))
            {
                csp = Session.CREDENTIAL_TYPE.NCIPHER;
            }

            if (smartcardSettings.CspName.Equals(CSPSafeNet, StringComparison.OrdinalIgnoreCase) || smartcardSettings.CspName.Equals("SafeNet LCS Key Storage Provider", StringComparison.OrdinalIgnoreCase))
            {
                csp = Session.CREDENTIAL_TYPE.SAFENET;
            }
        }

        return csp;
    }

    /// <summary>
    /// The value is parsed as unsigned whole seconds, so "90" gives 90 seconds while "-5", "1.5" or
    /// text throws, is traced and yields the default.
    /// </summary>
    private static TimeSpan GetTimeout(string environmentVariable, TimeSpan defaultValue)
    {
        try
        {
            if (Environment.GetEnvironmentVariable(environmentVariable) is { Length: > 0 } value)
            {
                return TimeSpan.FromSeconds(uint.Parse(value));
            }
        }
        catch (Exception _)
        {
            _.Trace();
        }

        return defaultValue;
    }
}
