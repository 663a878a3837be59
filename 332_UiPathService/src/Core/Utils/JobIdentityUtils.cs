/*
 * Chooses the Windows identity a job runs under and manages headless logons. EstablishIdentity
 * returns the current identity when the service is not privileged, and a duplicate when the
 * credential already holds an identity. Otherwise it performs a headless logon with the user
 * profile loaded. VerifyCredential logs on without the profile only to check the credential, then
 * logs out at once.
 */
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core.Windows;
using UiPath.Shared.Threading;

namespace UiPath.Service.Core.Utils
{
    public static class JobIdentityUtils
    {
        public static async Task<ImpersonableIdentity> EstablishIdentity(IUserCredential credential, SessionSettings settings)
        {
            if (!ServiceDeployment.IsPrivilegedService)
            {
                return ImpersonableIdentity.GetCurrent();
            }

            if (credential is IdentityCredential idc)
            {
                return idc.Identity.DuplicateIdentity();
            }

            var identity = await HeadlessIdentity.LogonUser(credential, settings, true);
            return identity;
        }

        public static async Task VerifyCredential(IUserCredential credential, SessionSettings settings)
        {
            var identity = await HeadlessIdentity.LogonUser(credential, settings, false);
            await identity.DisposeAsync();
        }

        public static ImpersonableIdentity DuplicateIdentity(this ImpersonableIdentity identity)
        {
            // Builds a new WindowsIdentity from the source's token rather than returning the
            // source object, so the two ImpersonableIdentity instances can be disposed separately.
            return new ImpersonableIdentity(new WindowsIdentity(identity.WindowsIdentity.Token));
        }
    }

    public class HeadlessIdentity : ImpersonableIdentity
    {
        private Session.HEADLESS_LOGIN _login;

        private HeadlessIdentity(Session.HEADLESS_LOGIN login, WindowsIdentity identity)
            : base(identity)
        {
            _login = login;
        }

        public static Task<HeadlessIdentity> LogonUser(IUserCredential credential, SessionSettings settings, bool loadProfile)
        {
            // The native logon blocks, so it runs on the thread pool. userToken is read from
            // loginInfo after LogonUserHeadless has filled it, and loginInfo is kept for the later
            // logout.
            return Task.Run(() =>
            {
                var args = SessionUtils.BuildArgsForSession(credential, settings);
                var loginInfo = new Session.HEADLESS_LOGIN();
                Session.LogonUserHeadless(args.UserName,
                    args.Domain,
                    args.Password,
                    args.Smartcard,
                    loadProfile,
                    loginInfo);

                return new HeadlessIdentity(loginInfo, new WindowsIdentity(loginInfo.userToken));
            });
        }

        public Task DisposeAsync()
        {
            return Task.Run(() =>
            {
                // Exchange hands the login out at most once, so Dispose and DisposeAsync together
                // log out only one time.
                var l = Interlocked.Exchange(ref _login, null);
                if (l == null) return;
                Session.LogoutUserHeadless(l);
            });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The logout is started but not awaited here; its task goes to TraceError.
            DisposeAsync().TraceError();
        }
    }
}
