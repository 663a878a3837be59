/*
 * Runs an interactive browser sign-in against a service URL, then connects the robot to an
 * Orchestrator tenant that the user picks. SignIn shares one pending attempt per service URL among
 * concurrent callers. SignInCore picks a cloud or on-premise flow, signs in through OIDC and
 * stores that flow in _flow. GetTenants and ConnectToOrchestrator read the stored flow, so they
 * must come after a successful SignIn. When the service provider has no connection settings, every
 * public call except IsEnabled throws.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models.Service;
using UiPath.Oidc;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Core.Utils;
using UiPath.Service.Messages.Remote;
using UiPath.Service.Orchestrator.Clients;
using UiPath.Service.Orchestrator.Models;
using UiPath.Service.Utils;
using UiPath.Service.Settings;
using UiPath.Shared;
using UiPath.Shared.Threading;
using UiPath.Shared.RequestHandling;

namespace UiPath.Service.UserHost
{
    class InteractiveConnectFlow : IInteractiveConnectFlow
    {
        /// <summary>
        /// Replaceable factory for the OIDC client built on each sign-in; by default it builds one
        /// with profile loading disabled.
        /// </summary>
        internal Func<Authority, IOidcService> OidcServiceFactory = auth => new OidcService(new OidcSettings {LoadProfileDisabled = true} , auth);
        private const string ClientId = "00000000-0000-0000-0000-000000000000";
        private readonly bool _enabled = true;
        private readonly string _defaultServiceUrl;
        private readonly System.Net.Http.HttpMessageHandler _httpHandler;
        private readonly IMessageDispatcher _dispatcher;
        /// <summary>
        /// Set only after a sign-in completes, and replaced by each later one, so tenant listing
        /// and connecting always use the latest flow.
        /// </summary>
        private IHttpInteractiveConnectFlow _flow; 
        /// <summary>
        /// Pending sign-ins keyed by service URL; every access locks the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, OnGoingSignIn> _signIns = new Dictionary<string, OnGoingSignIn>();

        public InteractiveConnectFlow(IServiceProvider provider)
        {
            var connection = provider.GetService<UiPath.Service.Settings.IConnectionSettings>(); ;
            // Without connection settings the instance stays disabled and the other fields stay
            // null; MustBeEnabled guards every use of them.
            if (connection == null)
            {
                _enabled = false;
                return;
            }
            // Falls back to a plain HttpClientHandler when no handler is registered.
            _httpHandler = provider.GetService<HttpMessageHandler>() ?? new HttpClientHandler();
            _defaultServiceUrl = connection.DefaultBaseServiceUrl;
            _dispatcher = provider.GetRequiredService<IMessageDispatcher>();
        }

        public async Task<bool> IsEnabled() => _enabled;
        public async Task<string> GetDefaultServiceUrl()
        {
            MustBeEnabled();
            return _defaultServiceUrl;
        }
        public async Task<UserInfo?> SignIn(SignInParameters parameters, CancellationToken ct = default)
        {
            MustBeEnabled();
            var key = parameters.ServiceUrl;
            OnGoingSignIn signIn;
            lock (_signIns)
            {
                // The first caller for a URL starts SignInCore; concurrent callers with the same
                // URL get the same entry and await the same task.
                signIn = _signIns.GetOrAdd(key, _ =>
                {
                    var newSignIn = new OnGoingSignIn();
                    newSignIn.Task = SignInCore(newSignIn, parameters);
                    return newSignIn;
                });
            }
            try
            {
                // Each caller releases OpenBrowser once. The first release lets SignInCore open
                // the browser, and each later one is taken by OpenBrowserLoop, which starts the
                // browser sign-in again.
                signIn.OpenBrowser.Release();
                return await signIn.Task;
            }
            catch (OperationCanceledException e)
            {
                e.Trace();
                return null;
            }
            finally
            {
                // The entry is removed whatever the outcome, so the next call for that URL starts
                // a new attempt.
                lock (_signIns) _signIns.Remove(key);
                signIn.Dispose();
            }
        }

        private async Task<UserInfo> SignInCore(OnGoingSignIn thisSignIn, SignInParameters parameters)
        {
            return await HttpExceptions.Improve(async () =>
            {
                IOidcService oidc = null;
                var serviceUrl = new Uri(parameters.ServiceUrl);
                // The token callback reads the captured oidc variable at request time. Requests
                // made before the OIDC service is created below, such as flow discovery and the
                // authority lookup, therefore get a null token.
                var client = new HttpClient(new BearerTokenHandler(_httpHandler, (refresh, ct) => oidc?.GetAccessToken(refresh, ct) ?? Task.FromResult<string>(null)))
                {
                    Timeout = OrchestratorHttpHandler.DefaultTimeout,
                    DefaultRequestHeaders = { Accept = { HttpClientExtensions.JsonMediaTypeHeader } }
                };
                // A cloud flow is tried first; if TryOpenFlow returns null, the service is treated
                // as on-premise.
                var flow = await CloudConnectFlow.TryOpenFlow(client, serviceUrl) ?? new OnPremiseConnectFlow(client, serviceUrl);
                oidc = OidcServiceFactory(new Authority(await flow.GetAuthorityServiceUrl(), ClientId));
                // Clears any earlier session before the new browser login.
                await oidc.SignOut(false);
                // The browser opens only after a caller has released OpenBrowser.
                await thisSignIn.OpenBrowser.WaitAsync();
                // Started without awaiting; its errors are only traced.
                OpenBrowserLoop().TraceError();
                var ret = await oidc.SignIn(flow.LoginExtraParameters, () => parameters.GetCallback<ISignInCallback>().BringClientToFront().TraceError());
                // Stored only on success, so a failed sign-in keeps the previous flow.
                _flow = flow;
                return ret;

                async Task OpenBrowserLoop()
                {
                    try
                    {
                        while (true)
                        {
                            // Throws OperationCanceledException once the Done token is cancelled,
                            // which ends the loop.
                            await thisSignIn.OpenBrowser.WaitAsync(thisSignIn.Done);
                            oidc.SignIn(null, null).TraceError();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        //the sign-in ongoing task is done
                    }
                }
            });
        }

        public Task<IReadOnlyCollection<Tenant>> GetTenants(CancellationToken ct = default) => HttpExceptions.Improve(async () =>
        {
            FlowRequired();
            return await _flow.GetTenants(ct);
        });

        public Task<bool> ConnectToOrchestrator(Tenant tenant, CancellationToken ct = default) => HttpExceptions.Improve(async () =>
        {
            FlowRequired();
            var url = await _flow.GetOrchestratorUrlForTenant(tenant, ct);
            // Enrollment data comes from the tenant's Orchestrator and is fetched with the flow's
            // authenticated client.
            var enrollmentData = await OrchestratorEnrollment.GetEnrollmentDataAsync(_flow.Client, UriHelpers.Combine(url, "api/RobotsService/GetSharedConnectionData"), ct);
            // The license key and Orchestrator URL reach the dispatcher as a connect message,
            // tagged with the service URL the sign-in used.
            await _dispatcher.DispatchMessage(new ConnectToServerMsg(new ConnectionInfoLicenceKey(enrollmentData.LicenseKey, enrollmentData.OrchestratorUrl)
            {
                BaseServiceUrl = _flow.ServiceUrl.AbsoluteUri
            }), ct);
            // Failures surface as exceptions through Improve, so the method returns true whenever
            // it returns at all.
            return true;
        });

        private void FlowRequired()
        {
            MustBeEnabled();
            if (_flow == null) throw new InvalidOperationException(Core.Properties.Resources.SignInRequired);
        }
        private void MustBeEnabled()
        {
            if (!_enabled) throw new InvalidOperationException(Core.Properties.Resources.InteractiveConnectNotSupported);
        }
    }

    static class JTokenExtensions
    {
        /// <summary>
        /// Throws KeyNotFoundException naming the key, instead of returning null, when the property
        /// is missing.
        /// </summary>
        public static JToken Get(this JToken token, string key) => token[key] ?? throw new KeyNotFoundException(key);
        public static string GetString(this JToken token, string key) => token.Get(key).ToString();
    }
}
