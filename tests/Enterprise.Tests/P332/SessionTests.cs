using System;
using System.Security;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Core.Utils;
using UiPath.Service.Core.Windows;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class SessionTests
    {
        private static SecureString Secure(string text)
        {
            var value = new SecureString();
            foreach (var c in text) value.AppendChar(c);
            return value;
        }

        [Fact]
        public void PasswordLogon_GoesOverRemoteDesktop_UnlessAtTheConsole()
        {
            var credential = new PasswordCredential(new UserIdentity(null, "robot"), Secure("pa55"));
            var settings = new SessionSettings { ResolutionWidth = 1920, ResolutionHeight = 1080, ResolutionDepth = 32, RunElevated = true };

            var args = credential.BuildArgsForSession(settings);
            Assert.Equal(Session.LogonLibrary.RemoteDesktop, args.LogonLibrary);
            Assert.Equal("robot", args.UserName);
            Assert.Equal(Environment.MachineName, args.Domain);
            Assert.Equal("pa55", args.Password);
            Assert.True(args.Elevated);
            Assert.Equal(1920, args.ConnectOptions.Width);
            Assert.Equal(Session.CREDENTIAL_TYPE.PASSWORD, args.Smartcard.CredentialType);

            settings.LoginToConsole = true;
            Assert.Equal(Session.LogonLibrary.CustomLogonUI, credential.BuildArgsForSession(settings).LogonLibrary);
            settings.UseCredentialProvider = true;
            Assert.Equal(Session.LogonLibrary.CredentialProvider, credential.BuildArgsForSession(settings).LogonLibrary);
        }

        [Fact]
        public void SmartcardLogon_NeedsTheCredentialProvider_AndPicksTheProvider()
        {
            var settings = new SessionSettings { LoginToConsole = true };
            var card = new SmartcardCredential(new UserIdentity("CORP", "robot"), CredentialType.SmartCard, Secure("1234"));
            Assert.Throws<InvalidOperationException>(() => card.BuildArgsForSession(settings));

            settings.UseCredentialProvider = true;
            var args = card.BuildArgsForSession(settings);
            Assert.Equal("CORP", args.Domain);
            Assert.Equal("1234", args.Password);
            Assert.Equal(Session.CREDENTIAL_TYPE.SMARTCARD, args.Smartcard.CredentialType);
            Assert.Equal("Microsoft Base Smart Card Crypto Provider", args.Smartcard.CspName);

            // A generic smart card whose provider is a known key storage provider becomes that kind.
            settings.SmartcardSettings = new SmartcardSettings { CspName = "SafeNet LCS Key Storage Provider", ReaderName = "reader" };
            args = card.BuildArgsForSession(settings);
            Assert.Equal(Session.CREDENTIAL_TYPE.SAFENET, args.Smartcard.CredentialType);
            Assert.Equal("reader", args.Smartcard.ReaderName);

            settings.SmartcardSettings = new SmartcardSettings();
            args = new SmartcardCredential(card.User, CredentialType.NCipher, Secure("1")).BuildArgsForSession(settings);
            Assert.Equal(Session.CREDENTIAL_TYPE.NCIPHER, args.Smartcard.CredentialType);
            Assert.Equal("nCipher Security World Key Storage Provider", args.Smartcard.CspName);
        }

        [Fact]
        public async Task UnprivilegedService_RunsJobsAsItsOwnUser()
        {
            var credential = new PasswordCredential(new UserIdentity(null, "someone-else"), Secure("x"));
            using var identity = await JobIdentityUtils.EstablishIdentity(credential, new SessionSettings());
            Assert.Equal(UserIdentity.Current, identity.User);
            // Checking a credential needs a headless logon, which only the Windows session library does.
            await Assert.ThrowsAsync<PlatformNotSupportedException>(() => JobIdentityUtils.VerifyCredential(credential, new SessionSettings()));
        }
    }
}
