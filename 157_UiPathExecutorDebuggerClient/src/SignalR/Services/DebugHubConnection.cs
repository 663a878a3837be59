/*
 * Keeps one SignalR hub connection for the debugger client, built by ConnectAsync from settings
 * fetched from the agent, and routes traffic both ways. Incoming messages are registered per
 * ExecutorCommandType and passed through the joiner, so split payloads are reassembled and only
 * complete ones reach HubClient. Outgoing commands are serialized to JSON; when
 * UseCommandSplitting is on and the payload is large, they are sent as a sequence of
 * PartialCommand pieces. The _isTokenExpired flag is shared between the token callback and the
 * send path. When the connection closes, HubClient is told first, and the connection is then
 * disposed and cleared.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Service.Api;
using UiPath.Shared;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    /// <summary>
    /// Establishes and deals with a connection to an SignalR hub. Provides methods for sending SignalR commands over the connection.
    /// </summary>
    public class DebugHubConnection: IDebugHubConnection
    {
        /// <summary>
        /// True only when a connection object exists and its state is Connected. A null, connecting
        /// or reconnecting connection counts as not connected, so sends are dropped during
        /// automatic reconnection.
        /// </summary>
        protected bool IsConnected => _hubConnection is { State: HubConnectionState.Connected };
        protected HubConnection _hubConnection = null;
        /// <summary>
        /// Passed to the token provider on each token request. It is set true before connecting and
        /// after a failed send, and set false only after a successful send.
        /// </summary>
        private bool _isTokenExpired = true;

        private readonly IAccessTokenProvider _accessTokenProvider;
        private readonly IStudioAgentOperations _studioAgentOperations;
        private readonly IExecutorCommandSplitter _executorCommandSplitter;
        private readonly IExecutorCommandJoiner _executorCommandJoiner;

        public bool UseCommandSplitting { get; set; }
        public IDebugHubClient HubClient { get; set; }

        public DebugHubConnection(IAccessTokenProvider accessTokenProvider, IStudioAgentOperations studioAgentOperations, IExecutorCommandSplitter executorCommandSplitter, IExecutorCommandJoiner executorCommandJoiner)
        {
            _accessTokenProvider = accessTokenProvider;
            _studioAgentOperations = studioAgentOperations;
            _executorCommandSplitter = executorCommandSplitter;
            _executorCommandJoiner = executorCommandJoiner;
        }

        public async Task ConnectAsync(string hubUrl, CancellationToken cancellationToken = default)
        {
            // A live connection is kept as is, so repeated calls do not open a second one.
            if(IsConnected) return;
            try
            {
                _isTokenExpired = true;
                var signalrSettings = await _studioAgentOperations.GetSignalRConnectionSettings(new ClientProcessMessage(), cancellationToken);
                var connectionBuilder = new HubConnectionBuilder()
                    .WithUrl(hubUrl, options =>
                    {
                        // The transport flags arrive from the agent's settings as a number and are
                        // cast directly to HttpTransportType.
                        options.Transports = (HttpTransportType)signalrSettings.Transports;
                        // Negotiation is skipped only when WebSockets is the sole transport;
                        // otherwise a fixed cookie is attached to the requests instead.
                        if (signalrSettings.SkipNegotiation && options.Transports == HttpTransportType.WebSockets)
                            options.SkipNegotiation = true;
                        else
                            options.Cookies.Add(new Cookie("ForceCookie", "1", "/", "example.com"));

                        // The lambda reads the field at each token request, so later changes to
                        // _isTokenExpired affect reconnects and retries.
                        options.AccessTokenProvider = async () => await _accessTokenProvider.GetTokenAsync(_isTokenExpired);
                    });

                _hubConnection = connectionBuilder.WithAutomaticReconnect().Build();

                // Handlers are attached before StartAsync, since On registrations made after start
                // would miss messages sent in between.
                _hubConnection.Closed += HubConnection_Closed;
                SetupHubConnectionEvents();
                await _hubConnection.StartAsync(cancellationToken);

                Trace.TraceInformation($"Connected to hub {hubUrl}");
            }
            catch (Exception exception)
            {
                // Errors are logged and rethrown, so callers see the failure; the partly built
                // connection stays in _hubConnection.
                Trace.TraceError($"Could not connect to Orchestrator hub: {hubUrl}");
                exception.Trace();
                throw;
            }
        }
        
        public async Task DisconnectAsync()
        {
            if (_hubConnection is null) return;
            try
            {
                // Unsubscribing first means a close raised while disposing does not call
                // HubConnection_Closed, which would call this method again.
                _hubConnection.Closed -= HubConnection_Closed;
                await _hubConnection.DisposeAsync();
            }
            catch (Exception e)
            {
                e.Trace();
            }
            finally
            {
                // The field is cleared even when disposal throws, so a later ConnectAsync builds a
                // new connection.
                _hubConnection = null;
            }
        }

        protected void SetupHubConnectionEvents()
        {
            // register events for all SignalR commands
            foreach (ExecutorCommandType commandType in Enum.GetValues(typeof(ExecutorCommandType)))
            {
                // PeerDisconnected arrives with no arguments, while every other command type is
                // expected with a single JSON string argument. The hub method name is the enum
                // name.
                if (commandType == ExecutorCommandType.PeerDisconnected)
                {
                    _hubConnection.On(commandType.ToString(), async () => await OnExecuteCommandAsync(commandType, null));
                }
                else
                {
                    _hubConnection.On(commandType.ToString(), async (string jsonCommand) => await OnExecuteCommandAsync(commandType, jsonCommand));
                }
            }
        }

        protected Task OnExecuteCommandAsync(ExecutorCommandType commandType, string jsonCommand)
        {
            // For a PartialCommand the joiner returns false until the last piece of its group
            // arrives; other types pass through at once.
            if(_executorCommandJoiner.TryJoin(commandType, jsonCommand, out var fullCommand))
            {
                // The trace shows the piece that was received, not the joined JSON.
                Trace.TraceInformation($"Received full message {PrettifyCommand(commandType, jsonCommand)}");
                // When no HubClient is set, complete commands are dropped.
                return HubClient?.OnExecuteCommandAsync(fullCommand.ExecutorCommandType, fullCommand.FullJson) ?? Task.CompletedTask;
            }
            Trace.TraceInformation($"Received partial message {PrettifyCommand(commandType, jsonCommand)}");
            return Task.CompletedTask;
        }

        public async Task SendCommandAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default)
        {
            // When not connected, the command is logged and dropped without an exception, so
            // callers cannot tell it was not sent.
            if (!IsConnected)
            {
                Trace.TraceError($"Not connected. Unable to send message {PrettifyCommand(commandType, command)}");
                return;
            }

            // A null command serializes to the JSON literal null.
            var json = JsonConvert.SerializeObject(command);
            if (UseCommandSplitting && _executorCommandSplitter.ShouldSplit(json))
            {
                // Pieces are sent one by one in index order, each awaited, under the
                // PartialCommand type; the receiver's joiner rebuilds the original type from them.
                // Example: a 40,000-character payload goes out as three pieces.
                foreach (var partialCommand in _executorCommandSplitter.Split(commandType, json))
                {
                    var jsonPartial = JsonConvert.SerializeObject(partialCommand);
                    Trace.TraceInformation($"Sending partial command {PrettifyCommand(ExecutorCommandType.PartialCommand, jsonPartial)}");
                    await InvokeAsyncWithTokenRetry(ExecutorCommandType.PartialCommand, jsonPartial, cancellationToken);
                }
            }
            else
            {
                Trace.TraceInformation($"Sending normal command {PrettifyCommand(commandType, json)}");
                await InvokeAsyncWithTokenRetry(commandType, json, cancellationToken);
            }
        }

        private async Task InvokeAsyncWithTokenRetry(ExecutorCommandType commandType, string jsonCommand, CancellationToken cancellationToken)
        {
            try
            {
                // All traffic goes through the hub method SendCommand, with the type name and the
                // JSON as arguments.
                await _hubConnection.InvokeAsync("SendCommand", commandType.ToString(), jsonCommand, cancellationToken);
            }
            catch (HttpRequestException e)
            {
                e.Trace();
                // An HTTP failure marks the token as expired and retries once; a second failure
                // propagates with the flag still true.
                _isTokenExpired = true;
                await _hubConnection.InvokeAsync("SendCommand", commandType.ToString(), jsonCommand, cancellationToken);
            }
            _isTokenExpired = false;
        }


        protected async Task HubConnection_Closed(Exception exception)
        {
            try
            {
                Trace.TraceWarning($"Connection to hub closed {exception}");
                // HubClient is notified before the connection is torn down, and the finally block
                // disposes the connection even if notification throws.
                await (HubClient?.OnDisconnectedAsync(exception) ?? Task.CompletedTask);
            }
            finally
            {
                await DisconnectAsync();
            }
        }
        
        private string PrettifyCommand(ExecutorCommandType type, object command)
        {
            // very slow serialization; use only for trace messages
            return $"Type={type}, Content={JsonConvert.SerializeObject(command)}";
        }
    }
}
