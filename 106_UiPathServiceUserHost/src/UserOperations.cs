/*
 * Manages user sign-in against the Orchestrator's identity authority for IPC clients. The
 * constructor builds an OIDC service from the attended proxy's OrchestratorInfo and rebuilds it
 * when the authority URL changes, then pushes fresh user info to subscribers. Sign-in and sign-out
 * throw while any job runs. Sign-in also needs a connected Orchestrator and an OIDC service.
 * Sign-out either disconnects from the server or ends the attended session and signs out of OIDC.
 * EmitUserInfo fetches info when none is given and notifies every registered callback.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Oidc;
using UiPath.Service.Settings;
using UiPath.Shared;
using UiPath.Shared.Threading;

namespace UiPath.Service.UserHost
{
    public class UserOperations : IUserOperations
    {
        private readonly AttendedServiceProxy _attended;
        private readonly ISettingsOperations _settingsOperations;
        private readonly OidcSettings _oidcSettings;
        private readonly Callbacks<IUserOperationsCallback> _callbacks = new Callbacks<IUserOperationsCallback>();
        /// <summary>
        /// Evaluated at each sign-out, so it reflects the IConnectionSettings present then; no such
        /// service or a null BaseServiceUrl selects sign-out without disconnecting.
        /// </summary>
        private readonly Func<bool> _disconnectOnSignOut;
        private IOidcService _oidc;

        /// <summary>
        /// Its initializer runs before the constructor body calls InitializeServices; replacing it
        /// later only affects services built on later authority changes.
        /// </summary>
        internal Func<OidcSettings, Authority, IOidcService> OidcServiceFactory = (settings, auth) => new OidcService(settings, auth);

        public UserOperations(AttendedServiceProxy attended, ISettingsOperations settingsOperations, IServiceProvider provider)
        {
            _attended = attended;
            _oidcSettings = new OidcSettings
            {
                LoadProfileDisabled = true
            };

            _disconnectOnSignOut = () => provider.GetService<IConnectionSettings>()?.BaseServiceUrl != null;
            _settingsOperations = settingsOperations;
            var knownOrchstratorInfo = attended.OrchestratorInfo;
            InitializeServices(knownOrchstratorInfo);
            // Compares against the last info seen, not the first; only an authority URL change
            // rebuilds, so a new InteractiveClientId under the same authority keeps the old
            // service.
            attended.OrchestratorInfoChanged += info =>
            {
                if (info.AuthorityUrl != knownOrchstratorInfo.AuthorityUrl)
                {
                    InitializeServices(info);
                    EmitUserInfo();
                }

                knownOrchstratorInfo = info;
            };
        }

        private void InitializeServices(OrchestratorInfo info)
        {
            (_oidc as IDisposable)?.Dispose();

            // A null _oidc makes EnsureServices throw and GetUserInfo report Unavailable.
            if (info.AuthorityUrl is null || info.InteractiveClientId is null)
            {
                _oidc = null;
                return;
            }

            _oidc = OidcServiceFactory(_oidcSettings, new Authority(info.AuthorityUrl, info.InteractiveClientId));
        }

        public async Task Subscribe(Message message)
        {
            // The emit reaches every registered callback, so existing subscribers receive the
            // current info again too.
            _callbacks.TryRegister(message, out _);
            EmitUserInfo();
        }

        public async Task<bool> SignInCore(Message message)
        {
            EnsureServices();
            EnsureNoRunningJobs();
            try
            {
                var userInfo = await _oidc.SignIn(null, () => message.GetCallback<IUserOperationsCallback>().BringClientToFront().TraceError());
                await _attended.EndSession();
                EmitUserInfo(new(UserInfoState.Connected, userInfo));
                return true;
            }
            catch (OperationCanceledException e)
            {
                e.Trace();
                return false;
            }
        }

        public async Task<bool> SignOut(Message message)
        {
            EnsureNoRunningJobs();
            await (_disconnectOnSignOut() ? SignOutDisconnect() : SignOutOnly());
            return true;

            async Task SignOutDisconnect()
            {
                // Captured first so the service present at call time is signed out even if the
                // change handler replaces _oidc during the disconnect.
                var oidc = _oidc;
                await _settingsOperations.DisconnectFromServer(message);
                if (oidc != null)
                    await oidc.SignOut(true);
            }

            async Task SignOutOnly()
            {
                EnsureServices();
                // An EndSession failure is traced and ignored so the OIDC sign-out still runs.
                try
                {
                    await _attended.EndSession();
                }
                catch (Exception e)
                {
                    e.Trace();
                }

                await _oidc.SignOut(true);
                EmitUserInfo();
            }
        }
        public async Task<string> GetAccessToken(bool refresh, CancellationToken ct)
        {
            EnsureServices();
            return await _oidc.GetAccessToken(refresh, ct);
        }
        public async Task<UserInfoWrapper> GetUserInfo(bool refresh = true, CancellationToken ct = default)
        {
            return _oidc is null ? UserInfoWrapper.Unavailable() : UserInfoWrapper.FromSessionInfo(await _oidc.GetSessionInfo(refresh, ct));
        }
        public async Task<SessionState> GetSessionState(CancellationToken ct = default) => _oidc is not null ? (await _oidc.GetSessionInfo(false, ct)).State : default;
        /// <summary>
        /// Scoped lookups go straight to the attended proxy without EnsureServices; this overload
        /// does not pass ct on.
        /// </summary>
        public Task<string> GetResourceUrl(GetResourceUrlArgs args, CancellationToken ct = default) => _attended.GetResourceUrl(args.Scope);
        public Task<string> GetAccessToken(GetAccessTokenArgs args, CancellationToken ct = default) => _attended.GetAccessToken(args.Scope, args.Refresh, ct);
        private void EnsureServices()
        {
            // Checked before _oidc, so an offline Orchestrator reports that reason first.
            if (!_attended.OrchestratorInfo.Connected())
                throw new InvalidOperationException(Core.Properties.Resources.OrchestratorController_CannotAuthOffline);
            if (_oidc is null)
                throw new InvalidOperationException(Core.Properties.Resources.OrchestratorController_TokenAuthUnavailable);

        }
        private void EnsureNoRunningJobs()
        {
            if (_attended.Jobs.Any())
                throw new InvalidOperationException(Core.Properties.Resources.UserOperations_JobsRunning);
        }
        /// <summary>
        /// Fire-and-forget: failures are traced, never thrown to the caller.
        /// </summary>
        private void EmitUserInfo(UserInfoWrapper info = null) => EmitUserInfoAsync(info).TraceError();
        private async Task EmitUserInfoAsync(UserInfoWrapper info)
        {
            info ??= await GetUserInfo();
            _callbacks.Invoke(c => c.UserInfoChanged(info));
        }
    }
}
