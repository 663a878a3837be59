/*
 * Builds HTTP clients for the semantic service and keeps the caller headers (session, consumer,
 * job, folder, process, user and others) in step with the current operation context. Initialize,
 * the public setters and the scoped consumer each write a value to a field, to the context the
 * service reports as current, and to the default headers of the cached client if one exists.
 * Create builds one shared client on first use and copies the headers onto it then; later setter
 * calls edit that client's headers in place. CreateTransient makes a fresh client on each call
 * with a copy of the headers at that moment, which later setters do not touch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Security.Principal;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class SemaHttpClientBuilder : ISemaHttpClientBuilder
    {
        /// <summary>
        /// Assembly version string, filled on the first read of Version and reused for every later
        /// header set.
        /// </summary>
        private static string s_version;

        private readonly IUserIdService _userIdService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IOperationContextService _contextService;
        /// <summary>
        /// Shared client returned by Create; null until the first Create call, and the only client
        /// whose headers UpdateDefaultHeaders edits.
        /// </summary>
        private IHttpClient _httpClient;

        private string _sessionId;
        private string _userName;
        private string _operationId;
        private string _destinationId;
        private string _buildVersion;
        private string _consumer;
        private string _jobId;
        private string _folderId;
        private string _targetFramework;
        private string _initiatedBy;
        private string _processName;

        public SemaHttpClientBuilder(IUserIdService userIdService, IHttpClientFactory httpClientFactory, IOperationContextService contextService)
        {
            _userIdService = userIdService;
            _httpClientFactory = httpClientFactory;
            _contextService = contextService;
        }

        public static string Version => s_version ?? (s_version = typeof(SemaHttpClientBuilder).Assembly.GetVersionAsString());
        /// <summary>
        /// When set, its result replaces the Windows identity lookup in GetUserNameFromOS; being
        /// static, it applies to every builder instance.
        /// </summary>
        public static Func<string> GetNameFromOSFunc { get; set; }

        /// <summary>
        /// Read anew on each access, so every setter writes to whichever context the service
        /// reports as current at the moment of the call.
        /// </summary>
        private OperationContext Context => _contextService.GetCurrentContext();

        /// <summary>
        /// Sets each caller value from the parameters, except the user name, which comes from the
        /// OS account. Each setter also writes to the current context, so a context must be
        /// available when this runs.
        /// </summary>
        public void Initialize(OperationContextParameters parameters)
        {
            SetConsumer(parameters.Consumer);
            SetSessionId(parameters.SessionId);
            SetWindowUser(GetUserName());
            SetProcessName(parameters.ProcessName);
            SetTargetFramework(parameters.TargetFramework);
            SetInitiatedBy(parameters.InitiatedBy);
            SetJobId(parameters.JobId);
            SetFolderId(parameters.FolderId);
        }

        public IHttpClient Create()
        {
            // Only the first call builds a client; later calls return the same instance, whose
            // headers the setters keep up to date.
            return _httpClient ?? (_httpClient = CreateInternal(false));
        }

        public IHttpClient CreateTransient(HttpClientOptions options = null)
        {
            // Not cached, so header changes made by later setter calls never reach this client.
            return CreateInternal(true, options);
        }

        public Dictionary<string, string> GetDefaultRequestHeaders()
        {
            // Version, session id and consumer are always present, the session id even when null,
            // and a null consumer is sent as "UIA"; every header below is added only when its
            // value is not null, empty or whitespace.
            var headers = new Dictionary<string, string>
            {
                { "X-UIPATH-SEMANTIC-VERSION", Version },
                { "X-UIPATH-SEMANTIC-SESSION-ID", _sessionId },
                { "X-UIPATH-SEMANTIC-CONSUMER", _consumer ?? "UIA" }
            };

            string userId = _userIdService.GetId();
            if (!string.IsNullOrWhiteSpace(userId))
            {
                headers["X-UIPATH-SEMANTIC-USER-ID"] = userId;
            }

            if (!string.IsNullOrWhiteSpace(_userName))
            {
                headers["X-UIPATH-SEMANTIC-WUSER"] = _userName;
            }

            if (!string.IsNullOrWhiteSpace(_operationId))
            {
                headers["X-UIPATH-SEMANTIC-OPERATION-ID"] = _operationId;
            }

            if (!string.IsNullOrWhiteSpace(_jobId))
            {
                headers["X-UIPATH-SEMANTIC-JOB-ID"] = _jobId;
            }

            if (!string.IsNullOrWhiteSpace(_targetFramework))
            {
                headers["X-UIPATH-SEMANTIC-TARGET-FRAMEWORK"] = _targetFramework;
            }

            if (!string.IsNullOrWhiteSpace(_initiatedBy))
            {
                headers["X-UIPATH-SEMANTIC-INITIATED-BY"] = _initiatedBy;
            }

            if (!string.IsNullOrWhiteSpace(_processName))
            {
                headers["X-UIPATH-SEMANTIC-PROCESS-NAME"] = _processName;
            }

            if (!string.IsNullOrWhiteSpace(_folderId))
            {
                headers["X-UIPATH-SEMANTIC-FOLDER-ID"] = _folderId;
            }

            if (!string.IsNullOrWhiteSpace(_destinationId))
            {
                headers["X-UIPATH-SEMANTIC-DESTINATION-ID"] = _destinationId;
            }

            if (!string.IsNullOrWhiteSpace(_buildVersion))
            {
                headers["X-UIPATH-SEMANTIC_BUILD-VERSION"] = _buildVersion;
            }

            return headers;
        }

        /// <summary>
        /// Returns only the values Initialize accepts; operation id, destination id, build version
        /// and user name are left out. ProcessName is the URI-escaped form, so passing these
        /// options back to Initialize escapes it again, e.g. a space becomes %20 and then %2520.
        /// </summary>
        public OperationContextParameters GetCurrentOptions()
        {
            return new OperationContextParameters
            {
                Consumer = _consumer,
                SessionId = _sessionId,
                FolderId = _folderId,
                InitiatedBy = _initiatedBy,
                JobId = _jobId,
                TargetFramework = _targetFramework,
                ProcessName = _processName
            };
        }

        public IDisposable CreateScopedConsumer(string consumer)
        {
            // The scope keeps the consumer in force now and restores it on Dispose: with current
            // consumer A and scoped B, Dispose sets A again. Nested scopes get back to A only when
            // the inner one is disposed first.
            var scope = SemanticHttpClientBuilderScope.Create(this, _consumer);
            scope.SetConsumer(consumer);
            return scope;
        }

        /// <summary>
        /// Same order as the private setters: field, context, then the cached client's header,
        /// which is removed when the new value is blank.
        /// </summary>
        public void SetOperationId(string id)
        {
            _operationId = id;
            Context.OperationId = id;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-OPERATION-ID", _operationId);
        }

        public void SetDestinationId(string id)
        {
            _destinationId = id;
            Context.DestinationId = id;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-DESTINATION-ID", _destinationId);
        }

        public void SetBuildVersion(string buildVersion)
        {
            _buildVersion = buildVersion;
            Context.BuildVersion = buildVersion;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC_BUILD-VERSION", _buildVersion);
        }

        public string GetConsumer()
        {
            return _consumer;
        }

        public string GetOperationId()
        {
            return _operationId;
        }

        public string GetDestinationId()
        {
            return _destinationId;
        }

        public string GetSessionId()
        {
            return _sessionId;
        }

        private IHttpClient CreateInternal(bool isTransient, HttpClientOptions options = null)
        {
            if (options == null)
            {
                options = new HttpClientOptions
                {
                    BaseAddressType = BaseAddressType.SemanticService
                };
            }

            var client = isTransient ? _httpClientFactory.CreateTransient(options) : _httpClientFactory.Get(options);
            var defHeadersClient = client as IHttpClientDefaultHeaders;
            var headers = GetDefaultRequestHeaders();
            // A client that does not expose default headers is returned without any caller
            // headers.
            if (defHeadersClient != null)
            {
                foreach (var header in headers)
                {
                    defHeadersClient.DefaultRequestHeaders?.Add(header.Key, header.Value);
                }
            }

            return client;
        }

        private void SetSessionId(string sessionId)
        {
            _sessionId = sessionId;
            Context.SessionId = sessionId;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-SESSION-ID", _sessionId);
        }

        private void SetWindowUser(string userName)
        {
            _userName = userName;
            Context.UserName = userName;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-WUSER", _userName);
        }

        private void SetJobId(string jobId)
        {
            _jobId = jobId;
            Context.JobId = jobId;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-JOB-ID", _jobId);
        }

        private void SetInitiatedBy(string initiatedBy)
        {
            _initiatedBy = initiatedBy;
            Context.InitiatedBy = initiatedBy;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-INITIATED-BY", _initiatedBy);
        }

        private void SetTargetFramework(string targetFramework)
        {
            _targetFramework = targetFramework;
            Context.TargetFramework = targetFramework;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-TARGET-FRAMEWORK", _targetFramework);
        }

        /// <summary>
        /// The context keeps the raw name, while the field and header hold the URI-escaped form,
        /// e.g. C:\My App becomes C%3A%5CMy%20App.
        /// </summary>
        private void SetProcessName(string processName)
        {
            _processName = processName;
            Context.ProcessName = processName;
            if (!string.IsNullOrWhiteSpace(_processName))
            {
                // Escape any '\' character
                _processName = Uri.EscapeDataString(_processName);
            }

            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-PROCESS-NAME", _processName);
        }

        private void SetFolderId(string folderId)
        {
            _folderId = folderId;
            Context.FolderId = folderId;
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-FOLDER-ID", _folderId);
        }

        private void SetConsumer(string consumer)
        {
            _consumer = consumer;
            Context.Consumer = consumer;
            // allowEmpty keeps the consumer header on the cached client even when the value is
            // null or blank; it is written as given, without the "UIA" default that
            // GetDefaultRequestHeaders applies.
            UpdateDefaultHeaders("X-UIPATH-SEMANTIC-CONSUMER", _consumer, allowEmpty: true);
        }

        private void UpdateDefaultHeaders(string header, string value, bool allowEmpty = false)
        {
            UpdateDefaultHeaders(headers =>
            {
                // Removed first because HttpRequestHeaders.Add appends to an existing header
                // instead of replacing it; a blank value therefore clears the header unless
                // allowEmpty is set.
                headers.Remove(header);
                if (allowEmpty || !string.IsNullOrWhiteSpace(value))
                {
                    headers.Add(header, value);
                }
            });
        }

        private void UpdateDefaultHeaders(Action<HttpRequestHeaders> headersAction)
        {
            // Does nothing before Create has built the shared client, or when that client exposes
            // no default headers; the field values still feed the headers of clients created
            // later.
            var headers = (_httpClient as IHttpClientDefaultHeaders)?.DefaultRequestHeaders;
            if (headers is null)
            {
                return;
            }

            headersAction(headers);
        }

        /// <summary>
        /// Only an account name starting with uipath\ or uipath// (any case) yields a value: the
        /// fixed string uipath passed through ToBase64, never the actual account name. Any other
        /// account gives null, and the WUSER header is then left out.
        /// </summary>
        private static string GetUserName()
        {
            var osUser = GetUserNameFromOS();
            // return null in case it doesn't start with uipath
            if (osUser?.StartsWith(@"uipath\", StringComparison.OrdinalIgnoreCase) == true ||
                osUser?.StartsWith(@"uipath//", StringComparison.OrdinalIgnoreCase) == true)
            {
                return "uipath".ToBase64();
            }

            return null;
        }

        private static string GetUserNameFromOS()
        {
            // used in cases where we want to send a custom name to the server
            if (GetNameFromOSFunc != null)
            {
                return GetNameFromOSFunc();
            }

            try
            {
                return WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception exception)
            {
                exception.Trace(TraceEventType.Error);
                return $@"{Environment.UserDomainName}\{Environment.UserName}";
            }
        }

        /// <summary>
        /// Disposable handle returned by CreateScopedConsumer; it calls the builder's private
        /// SetConsumer on entry and again on Dispose with the consumer it saved.
        /// </summary>
        private class SemanticHttpClientBuilderScope : IDisposable
        {
            private readonly SemaHttpClientBuilder _semaHttpClientBuilder;
            private readonly string _defaultConsumer;

            private SemanticHttpClientBuilderScope(SemaHttpClientBuilder semaHttpClientBuilder, string defaultConsumer)
            {
                _semaHttpClientBuilder = semaHttpClientBuilder;
                _defaultConsumer = defaultConsumer;
            }

            public void SetConsumer(string consumer)
            {
                _semaHttpClientBuilder.SetConsumer(consumer);
            }

            public void Dispose()
            {
                _semaHttpClientBuilder.SetConsumer(_defaultConsumer);
            }

            public static SemanticHttpClientBuilderScope Create(SemaHttpClientBuilder semaHttpClientBuilder, string defaultConsumer)
            {
                return new SemanticHttpClientBuilderScope(semaHttpClientBuilder, defaultConsumer);
            }
        }
    }
}
