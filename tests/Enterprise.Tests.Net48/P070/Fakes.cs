using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using SignInParameters = UiPath.Studio.OnlineServices.Services.SignInParameters;

namespace Enterprise.Tests.P070
{
    /// <summary>The studio's connection settings service: hands out the settings it is given.</summary>
    internal sealed class ConnectionSettingsService : IConnectionSettingsService
    {
        public IOnlineServicesConnectionSettings Settings { get; set; }

        /// <summary>When set, a refresh reports a new server address and asks for the confirmation.</summary>
        public bool ServerUrlChanges { get; set; }

        public bool? Confirmed { get; private set; }

        private int _refreshes;

        /// <summary>How many refreshes have been asked for (each one reads <see cref="ServerUrlChanges"/> first).</summary>
        public int Refreshes => Volatile.Read(ref _refreshes);

        public event EventHandler<ConnectionStatusEventArgs> ConnectionChanged;
        public event EventHandler<ConnectionStatusEventArgs> StatusChanged;
        public ConnectionStatus Status { get; set; } = ConnectionStatus.Connected;
        public Task<IOnlineServicesConnectionSettings> GetCurrentSettings(CancellationToken cancellationToken = default) => Task.FromResult(Settings);
        public Task<IOnlineServicesConnectionSettings> GetSettingsAsync() => Task.FromResult(Settings);

        public Task<IOnlineServicesConnectionSettings> RefreshAsync(Func<bool> confirmNewServerUrl = null, CancellationToken cancellationToken = default)
        {
            if (ServerUrlChanges && confirmNewServerUrl != null)
            {
                Confirmed = confirmNewServerUrl();
            }

            Interlocked.Increment(ref _refreshes);
            return Task.FromResult(Settings);
        }

        public void RaiseStatus(ConnectionStatus status) => StatusChanged?.Invoke(this, new ConnectionStatusEventArgs(status, "boom"));
    }

    internal sealed class Profile : IProfile
    {
        public string ProfileKey { get; set; } = "Development";
        public HashSet<string> Flags { get; } = new HashSet<string>();
        public bool GetFlag(string flagName) => Flags.Contains(flagName);
        public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
        public string DisplayName => ProfileKey;
        public bool IsUserSelectable => true;
        public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
        public bool IsAvailable { get; set; } = true;
    }

    internal sealed class UserOperations : IUserOperationsService
    {
        public event System.EventHandler BringToFront;
        public System.Threading.Tasks.Task<bool> IsInteractiveConnectEnabled() => System.Threading.Tasks.Task.FromResult(true);
        public System.Threading.Tasks.Task<string> GetConfigServiceUrl() => System.Threading.Tasks.Task.FromResult<string>(null);
        public System.Threading.Tasks.Task<UiPath.Oidc.UserInfo> SignIn(SignInParameters parameters) => throw new System.NotSupportedException();
        public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<UiPath.Studio.Contracts.Services.Platform.Tenant>> GetTenants() => System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IReadOnlyCollection<UiPath.Studio.Contracts.Services.Platform.Tenant>>(new UiPath.Studio.Contracts.Services.Platform.Tenant[0]);
        public System.Threading.Tasks.Task ConnectToOrchestrator(UiPath.Studio.Contracts.Services.Platform.Tenant tenant) => System.Threading.Tasks.Task.CompletedTask;
        public bool LoggedIn { get; set; } = true;
        public event EventHandler<UserOperationsEventArgs> UserOperationsReceived;
        public UserInfoWrapper UserInfoWrapper => null;
        public bool HasLoggedInUser() => LoggedIn;
    }

    internal sealed class StudioOperations : IStudioOperations
    {
        public RobotInfo Info { get; set; } = new RobotInfo { RobotType = RobotType.StudioPro };
        public Exception Failure { get; set; }
        public Task<RobotInfo> GetRobotInfoCore(ClientProcessMessage message, System.Threading.CancellationToken ct = default) => Failure != null ? throw Failure : Task.FromResult(Info);
        public Task<RobotInfo> GetRobotInfo(ClientProcessMessage message) => GetRobotInfoCore(message);
        public Task<RunJobResult> RunJob(RunJobArgs args) => throw new NotSupportedException();
        public Task StopJob(Guid jobId) => Task.CompletedTask;
        public Task RemovePersistenceFile(Guid persistenceId) => Task.CompletedTask;
    }

    /// <summary>The cloud API client: records each request and answers with the object it is given.</summary>
    internal sealed class CloudApiClient : ICloudApiClient
    {
        public System.Threading.Tasks.Task DeleteAsync(System.Uri uri) => System.Threading.Tasks.Task.CompletedTask;
        public void SetStatusCodeHandler(System.Func<System.Net.Http.HttpResponseMessage, System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>> handler) { }
        public void AddDefaultRequestHeader(string name, string value) { }
        public List<(Uri Uri, IDictionary<string, string> Headers)> Requests { get; } = new List<(Uri, IDictionary<string, string>)>();
        public object Answer { get; set; }

        public Task<HttpResponseMessage> GetAsync(string url) => throw new NotSupportedException();

        public Task<T> RequestAsync<T>(Uri uri, HttpMethod method, HttpContent content, TimeSpan timeout, IDictionary<string, string> headers, CancellationToken cancellationToken = default)
        {
            Requests.Add((uri, headers));
            return Task.FromResult((T)Answer);
        }
    }

    internal sealed class BusyService : IBusyService
    {
        public List<string> Messages { get; } = new List<string>();
        public int Open { get; private set; }

        public bool IsBusy => false;

        public IDisposable Begin(string message)
        {
            Messages.Add(message);
            Open++;
            return new Scope(() => Open--);
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _end;
            public Scope(Action end) => _end = end;
            public void Dispose() => _end();
        }
    }

    internal static class Settings
    {
        public static OnlineServicesConnectionSettings For(string serverUrl) => new OnlineServicesConnectionSettings
        {
            ServerUrl = serverUrl,
            BearerToken = "token-1",
            Organization = "org",
            OrganizationId = "org-id",
            Tenant = "tenant",
            TenantId = "tenant-id",
            OnlineServicesUrls = new OnlineServicesUrls { StudioWebUrl = "studio_" }
        };
    }
}
