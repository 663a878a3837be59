// Stand-in for the robot service's client API (not served here): what the robot's per-user host
// (part 106) serves to its client processes over the user's pipe — the designer's job runs and
// tokens, the signed-in user's operations, the interactive connect flow, assistant telemetry — and
// the callbacks it raises, with their messages and a job's completed statuses and error. Written
// from part 106's callers; the user host implements the operations. The signed-in user's state is
// part 241's (UserInfoWrapper).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Oidc;

namespace UiPath.Service.Api
{
    /// <summary>How a job ended, as the robot's clients get it.</summary>
    public static class CompletedStatus
    {
        public const string Successful = "Successful";
        public const string Faulted = "Faulted";
        public const string Canceled = "Canceled";
    }

    /// <summary>An exception as it is handed to another process: its type, message and stack.</summary>
    public class Error
    {
        public Error()
        {
        }

        public Error(Exception exception)
        {
            Type = exception.GetType().FullName;
            Message = exception.Message;
            StackTrace = exception.StackTrace;
        }

        public string Type { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }

        public override string ToString()
        {
            var head = Type == null ? Message : $"{Type}: {Message}";
            return StackTrace == null ? head : head + Environment.NewLine + StackTrace;
        }

        /// <summary>Where a client takes the error as text.</summary>
        public static implicit operator string(Error error) => error?.ToString();

        /// <summary>An error known only by its message.</summary>
        public static implicit operator Error(string message) => message == null ? null : new Error { Message = message };
    }

    /// <summary>An input argument of a project: its name, type, and whether it must or may be given.</summary>
    public class InputArgumentSchema
    {
        public InputArgumentSchema(string name, string type, bool required, bool hasDefault)
        {
            Name = name;
            Type = type;
            Required = required;
            HasDefault = hasDefault;
        }

        public string Name { get; }
        public string Type { get; }
        public bool Required { get; }
        public bool HasDefault { get; }
    }

    public interface IStudioEvents
    {
        Task OnRobotInfoChanged(RobotInfoChangedArgs args);
    }

    public class PublishPackageArgs : ClientProcessMessage
    {
        public string FeedUrl { get; set; }
        public string PackFilePath { get; set; }
        public int TimeoutSeconds { get; set; }
    }

    public class GetResourceUrlArgs : ClientProcessMessage
    {
        /// <summary>The scope whose service's address is asked for.</summary>
        public string Scope { get; set; }
    }

    public class GetAccessTokenArgs : ClientProcessMessage
    {
        /// <summary>The scopes, separated by spaces.</summary>
        public string Scope { get; set; }
        /// <summary>Asks for a new token instead of the cached one.</summary>
        public bool Refresh { get; set; }
    }

    public class GetProcessForCommandLineArgs : ClientProcessMessage
    {
        public string PackageId { get; set; }
        public string FolderPath { get; set; }
    }

    public interface IAssistantTelemetryOperations
    {
        Task<bool> IsTelemetryEnabled();

        Task TrackEvent(string eventName, string jsonPayload);
    }

    public interface IUserOperations
    {
        /// <summary>Registers the caller's callback, which then gets the user's changes.</summary>
        Task Subscribe(Message message);

        Task<bool> SignInCore(Message message);

        Task<bool> SignOut(Message message);

        Task<UserInfoWrapper> GetUserInfo(bool refresh = true, CancellationToken ct = default);

        Task<string> GetResourceUrl(GetResourceUrlArgs args, CancellationToken ct = default);

        Task<string> GetAccessToken(GetAccessTokenArgs args, CancellationToken ct = default);
    }

    public interface ISignInCallback
    {
        /// <summary>Brings the client's window to the front once the browser sign-in is done.</summary>
        Task BringClientToFront();
    }

    public interface IUserOperationsCallback : ISignInCallback
    {
        Task UserInfoChanged(UserInfoWrapper userInfo);
    }

    /// <summary>A tenant of the server that the user signed in to; its id is where it is described.</summary>
    public class Tenant
    {
        public Tenant(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }
        public string Id { get; }
    }

    public class SignInParameters : Message
    {
        public string ServiceUrl { get; set; }
    }

    /// <summary>Connecting the robot to a server by signing in to it in the browser.</summary>
    public interface IInteractiveConnectFlow
    {
        Task<bool> IsEnabled();

        Task<string> GetDefaultServiceUrl();

        /// <summary>The signed-in user; null when the sign-in was given up.</summary>
        Task<UserInfo> SignIn(SignInParameters parameters, CancellationToken ct = default);

        Task<IReadOnlyCollection<Tenant>> GetTenants(CancellationToken ct = default);

        Task<bool> ConnectToOrchestrator(Tenant tenant, CancellationToken ct = default);
    }
}
