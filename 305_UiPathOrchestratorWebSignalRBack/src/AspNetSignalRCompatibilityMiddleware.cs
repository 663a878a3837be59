/*
 * Serves the legacy ASP.NET SignalR long-polling endpoints so older robot clients can receive
 * notifications, but only while a feature flag is on. Negotiate checks the robot license key
 * header with the authenticator and returns a data-protected connection token that packs a new
 * connection GUID with that key. Every later request except ping must send that token back, along
 * with the same header, the longPolling transport and the expected hub in connectionData. Poll
 * requests go to a shared LongPollingTransport, which waits on the MessageBus topic named by the
 * license key. Connect and reconnect return the bus's current message id as the client's starting
 * cursor, and every failure writes a plain-text status and message from the Error table.
 */
using System.Buffers.Text;
using System.IO.Pipelines;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Robot.Interfaces;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

internal sealed class AspNetSignalRCompatibilityMiddleware
{
    #region Error Constants

    /// <summary>
    /// Pairs a status code with a UTF-8 message for each error reply; each message is encoded once
    /// so WriteErrorAsync can write it directly.
    /// </summary>
    private sealed class Error
    {
        private Error(int statusCode, string message)
        {
            StatusCode = statusCode;
            Message = Encoding.UTF8.GetBytes(message);
        }

        public int StatusCode { get; }
        public byte[] Message { get; }

        internal static readonly Error UnsupportedTransport = new(StatusCodes.Status400BadRequest, "Unsupported transport");
        internal static readonly Error InvalidHub = new(StatusCodes.Status400BadRequest, "Invalid hub");
        internal static readonly Error InvalidConnectionToken = new(StatusCodes.Status400BadRequest, "Invalid connection token or license key header");
        internal static readonly Error UnknownPath = new(StatusCodes.Status404NotFound, "Unknown path");
        internal static readonly Error NotSupported = new(StatusCodes.Status404NotFound, "ASP.NET SignalR protocol is not supported");
        internal static readonly Error InvalidLicenseKey = new(StatusCodes.Status401Unauthorized, "Invalid license key");
        internal static readonly Error MissingMessageId = new(StatusCodes.Status400BadRequest, "MessageId parameter is missing");
        internal static readonly Error BadData = new(StatusCodes.Status400BadRequest, "Bad data");
        internal static readonly Error MethodNotAllowed = new(StatusCodes.Status405MethodNotAllowed, "Method not allowed");
    }

    #endregion

    #region Fields

    private readonly ILogger<AspNetSignalRCompatibilityMiddleware> _logger;
    private readonly IRobotAuthenticator _robotAuthenticator;
    private readonly IUiFeatureChecker _featureChecker;
    private readonly IDataProtector _protector;
    private readonly LongPollingTransport _transport;
    private readonly MessageBus _messageBus;
    /// <summary>
    /// Header carrying the robot license key; negotiate authorizes it, and every token-checked
    /// request must repeat the same key.
    /// </summary>
    private const string RobotLicenseKeyHeader = "X-ROBOT-LICENSE";
    private static readonly byte[] ResponseStarted = Encoding.UTF8.GetBytes("{\"Response\":\"started\"}");
    private static readonly byte[] PingPayload = Encoding.UTF8.GetBytes("{\"Response\":\"pong\"}");
    /// <summary>
    /// GetProtocolVersion clamps client protocol versions outside 1.2 to 2.0 into this range.
    /// </summary>
    private static readonly Version MinSupportedProtocol = new(1, 2);
    private static readonly Version MaxSupportedProtocol = new(2, 0);

    #endregion

    public AspNetSignalRCompatibilityMiddleware(
        RequestDelegate next, IUiFeatureChecker featureChecker, IDataProtectionProvider dtProvider, IHostApplicationLifetime applicationLifetime, IRobotAuthenticator robotAuthenticator,
        IOptions<AspNetSignalRCompatibilityOptions> options, ILoggerFactory loggerFactory, MessageBus messageBus)
    {
        // Tokens only unprotect with a protector that has the same purpose string, so changing it
        // invalidates every connection token already issued.
        _protector = dtProvider.CreateProtector("LegacyProtocolMiddleware");
        _logger = loggerFactory.CreateLogger<AspNetSignalRCompatibilityMiddleware>();
        _robotAuthenticator = robotAuthenticator;
        _messageBus = messageBus;
        // One transport instance serves every poll request handled by this middleware, sharing the
        // same bus and shutdown token.
        _transport = new LongPollingTransport(messageBus, options, applicationLifetime.ApplicationStopping);
        _featureChecker = featureChecker;
        messageBus.StartAsync();
    }

    public async Task InvokeAsync(HttpContext context)
    {
        // The flag is checked on each request, so turning it off rejects every path with 404,
        // including negotiate and ping.
        if (!await _featureChecker.IsAspNetSignalRCompatibilityEnabledAsync())
        {
            await WriteErrorAsync(context, Error.NotSupported);
            return;
        }

        // Successful replies are JSON; WriteErrorAsync replaces this with text/plain.
        context.Response.ContentType = "application/json; charset=utf-8";

        var path = context.Request.Path;
        // StartsWithSegments matches whole segments ignoring case, so /negotiate and /NEGOTIATE/x
        // match but /negotiation does not.
        if (path.StartsWithSegments("/negotiate", StringComparison.OrdinalIgnoreCase))
        {
            await NegotiateAsync(context);
            return;
        }

        if (path.StartsWithSegments("/ping", StringComparison.OrdinalIgnoreCase))
        {
            await PongAsync(context);
            return;
        }

        // From here on every path needs the longPolling transport, the expected hub and a
        // connection token whose key matches the header. These are checked in that order, so the
        // first failure decides the error.
        if (!IsLongPollingTransport(context.Request))
        {
            await WriteErrorAsync(context, Error.UnsupportedTransport);
            return;
        }

        if (!IsValidHubName(context.Request))
        {
            await WriteErrorAsync(context, Error.InvalidHub);
            return;
        }

        if (!TryValidateConnectionToken(context.Request, out var connectionToken))
        {
            await WriteErrorAsync(context, Error.InvalidConnectionToken);
            return;
        }

        if (path.StartsWithSegments("/poll", StringComparison.OrdinalIgnoreCase))
        {
            await PollAsync(context, connectionToken);
            return;
        }

        if (path.StartsWithSegments("/connect", StringComparison.OrdinalIgnoreCase))
        {
            await ConnectAsync(context);
            return;
        }

        // Reconnect is answered exactly like connect.
        if (path.StartsWithSegments("/reconnect", StringComparison.OrdinalIgnoreCase))
        {
            await ConnectAsync(context);
            return;
        }

        if (path.StartsWithSegments("/start", StringComparison.OrdinalIgnoreCase))
        {
            await StartAsync(context);
            return;
        }

        if (path.StartsWithSegments("/send", StringComparison.OrdinalIgnoreCase))
        {
            await SendAsync(context);
            return;
        }

        // Abort is accepted with an empty 200 response.
        if (path.StartsWithSegments("/abort", StringComparison.OrdinalIgnoreCase))
        {
            // Do nothing
            return;
        }

        await WriteErrorAsync(context, Error.UnknownPath);
    }

    private async Task NegotiateAsync(HttpContext context)
    {
        if (!IsValidHubName(context.Request))
        {
            await WriteErrorAsync(context, Error.InvalidHub);
            return;
        }

        // A null result means the header was missing, repeated or rejected by the authenticator;
        // all three cases answer 401.
        if (await AuthorizeNegotiateAsync(context) is { } licenseKey)
        {
            // Each negotiate creates a new connection id, which is bound to the license key inside
            // the protected token.
            var connectionId = Guid.NewGuid();
            var id = GetConnectionToken(connectionId, licenseKey);
            var protocolVersion = GetProtocolVersion(context.Request);
            NegotiateMessage.Write(context.Response.BodyWriter, connectionId, id, protocolVersion);
        }
        else
        {
            await WriteErrorAsync(context, Error.InvalidLicenseKey);
        }
    }

    private Task StartAsync(HttpContext context) =>
        context.Response.Body.WriteAsync(ResponseStarted, 0, ResponseStarted.Length);

    private Task ConnectAsync(HttpContext context)
    {
        // The bus's current last id becomes the client's cursor, so its first poll waits only for
        // messages published after this point.
        ClientInvocationMessage.WriteConnect(context.Response.BodyWriter, _messageBus.LastMessageId);
        return Task.CompletedTask;
    }

    private Task PongAsync(HttpContext context)
    {
        return context.Response.Body.WriteAsync(PingPayload, 0, PingPayload.Length);
    }

    private async Task SendAsync(HttpContext context)
    {
        // Only POST bodies are read; any other method gets 405.
        if (!HttpMethods.IsPost(context.Request.Method))
        {
            await WriteErrorAsync(context, Error.MethodNotAllowed);
            return;
        }

        var callbackId = await HubInvocationMessage.ReadCallbackIdAsync(context.Request.Body, _logger);
        // The list pattern rejects both a null id and an empty one.
        if (callbackId is not [_, ..])
        {
            await WriteErrorAsync(context, Error.BadData);
            return;
        }

        HubInvocationMessage.WriteResponse(context.Response.BodyWriter, callbackId);
    }

    private Task PollAsync(HttpContext context, ConnectionToken connectionToken)
    {
        // A missing or non-numeric messageId answers 400 before any waiting starts.
        if (!TryGetMessageId(context.Request, out var messageId))
        {
            return WriteErrorAsync(context, Error.MissingMessageId);
        }

        return _transport.ProcessAsync(context, connectionToken, messageId);
    }

    /// <returns>Encoded connection ID and license key</returns>
    private byte[] GetConnectionToken(Guid connectionId, string licenseKey)
    {
        // Layout before protection is 16 GUID bytes followed by the UTF-8 license key, so a key of
        // "abc" gives 19 bytes; TryValidateConnectionToken reads the same layout back.
        var licenseKeyLength = Encoding.UTF8.GetByteCount(licenseKey);
        var bytes = new byte[16 /* Guid size */ + licenseKeyLength];
        connectionId.TryWriteBytes(bytes.AsSpan(..16));
        Encoding.UTF8.GetBytes(licenseKey, bytes.AsSpan(16));

        return _protector.Protect(bytes);
    }

    private async Task<string?> AuthorizeNegotiateAsync(HttpContext context)
    {
        // The header must carry exactly one value; zero values or several are treated like a
        // missing key.
        if (context.Request.Headers.TryGetValue(RobotLicenseKeyHeader, out var licenseKey)
            && licenseKey.Count == 1)
        {
            if ((await _robotAuthenticator.AuthorizeAsync(licenseKey[0]!)).Success)
            {
                return licenseKey!;
            }
        }
        else
        {
            // When the header is missing or has several values, the request telemetry, if present,
            // is marked successful before the 401 is written.
            if (context.Features.Get<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>() is { } telemetry)
            {
                telemetry.Success = true;
            }
        }

        return null;
    }

    private bool IsLongPollingTransport(HttpRequest request)
    {
        // A missing transport query value fails this check, which InvokeAsync reports as an
        // unsupported transport.
        return request.Query.TryGetValue("transport", out var transport)
            && string.Equals(transport, "longPolling", StringComparison.OrdinalIgnoreCase);
    }

    private bool IsValidHubName(HttpRequest request)
    {
        if (request.Query.TryGetValue("connectionData", out var connectionData))
        {
            // The common exact payload is matched as a string first, so JSON parsing runs only for
            // other spellings.
            if (string.Equals(connectionData, "[{\"Name\":\"SignalrEventHub\"}]", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Any array element that is an object whose Name equals the hub name, ignoring case,
            // is accepted; a non-array root or an empty array returns false.
            var document = JsonDocument.Parse(connectionData!);
            if (document.RootElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in document.RootElement.EnumerateArray())
                {
                    if (item.ValueKind == JsonValueKind.Object
                        && item.TryGetProperty("Name", out var name)
                        && string.Equals(name.GetString(), "SignalREventHub", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private bool TryValidateConnectionToken(HttpRequest request, out ConnectionToken? connectionToken)
    {
        connectionToken = null;

        if (!request.Query.TryGetValue("connectionToken", out var token))
        {
            return false;
        }

        if (!request.Headers.TryGetValue(RobotLicenseKeyHeader, out var licenseKeyHeader))
        {
            return false;
        }

        try
        {
            // Bad Base64, a token that fails to unprotect, or one shorter than 16 bytes throws
            // into the catch and returns false.
            var bytes = Convert.FromBase64String(token!);
            var decodedBytes = _protector.Unprotect(bytes);
            // The key after the 16 GUID bytes must equal the header value ignoring case, so a
            // token validates only alongside the key it was issued for.
            var licenseKey = Encoding.UTF8.GetString(decodedBytes, 16, decodedBytes.Length - 16);
            if (string.Equals(licenseKey, licenseKeyHeader, StringComparison.OrdinalIgnoreCase))
            {
                // The stored key is the one decoded from the token, so polling uses the casing
                // given at negotiate, not the header's casing.
                connectionToken = new(new Guid(decodedBytes.AsSpan(0, 16)), licenseKey);
                return true;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Cannot decode connection token");
        }

        return false;
    }

    private bool TryGetMessageId(HttpRequest request, out long messageId)
    {
        messageId = default;
        // The messageId query value must parse as a long; otherwise the out value stays 0 and
        // false is returned.
        return request.Query.TryGetValue("messageId", out var messageIdString)
            && long.TryParse(messageIdString, out messageId);
    }

    private Version GetProtocolVersion(HttpRequest request)
    {
        // For example, "1.5" is kept, "2.1" becomes 2.0, "1.0" becomes 1.2, and a missing or
        // unparsable value gives 1.2.
        if (Version.TryParse(request.Query["clientProtocol"], out var originalProtocolVersion))
        {
            if (originalProtocolVersion > MaxSupportedProtocol)
            {
                originalProtocolVersion = MaxSupportedProtocol;
            }
            else if (originalProtocolVersion < MinSupportedProtocol)
            {
                originalProtocolVersion = MinSupportedProtocol;
            }

            return originalProtocolVersion;
        }

        return MinSupportedProtocol;
    }

    private Task WriteErrorAsync(HttpContext context, Error error)
    {
        // Status and content type are set before the body is written, since headers cannot change
        // once the response has started.
        context.Response.StatusCode = error.StatusCode;
        context.Response.ContentType = "text/plain";
        return context.Response.Body.WriteAsync(error.Message, 0, error.Message.Length);
    }
}
