/*
 * Sends job metering events as JSON POST requests over HTTP through a Unix domain socket. The
 * constructor decides once whether the client is enabled, which requires the serverless context
 * variable and an existing socket file. It builds the HTTP client only in that case. Send failures
 * are caught and written to the console rather than thrown to callers.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UiPath.Serverless.Handler.Client.Dto;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Serverless.Handler.Client
{
    public class ServerlessHandlerClient : IDisposable
    {
        private readonly HttpClient _socketClient;

        /// <summary>
        /// When the variable is unset, socketPath is null and the client stays disabled.
        /// </summary>
        public ServerlessHandlerClient() : this(Environment.GetEnvironmentVariable("UIPATH_HANDLER_SOCKET_PATH")) { }

        public ServerlessHandlerClient(string socketPath)
        {
            // Conditions for the ServerlessHandlerClient to be activated.
            IsEnabled = Environment.GetEnvironmentVariable("UIPATH_SERVERLESS_CONTEXT") != null &&
                        !string.IsNullOrWhiteSpace(socketPath) &&
                        File.Exists(socketPath);

            if (IsEnabled)
            {
                // Config the http socket client.
                var socketHandler = new SocketsHttpHandler()
                {
                    ConnectCallback = async (ctx, ct) =>
                    {
                        // This callback replaces the TCP connect, so every request reaches
                        // socketPath whatever host the URI names.
                        var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);
                        var endpoint = new UnixDomainSocketEndPoint(socketPath);
                        await socket.ConnectAsync(endpoint, ct);
                        // Closing the stream also closes the socket.
                        return new NetworkStream(socket, true); // Take stream ownership.
                    }
                };

                // Config http client.
                _socketClient = new HttpClient(socketHandler)
                {
                    BaseAddress = new Uri("http://localhost")
                };
            }
            else
            {
                // A disabled client keeps _socketClient null, and TrackJobMeteredExecutionAsync
                // returns before using it.
                Console.WriteLine($"ServerlessHandlerClient: could not enable for path {socketPath}.");
            }
            
        }

        /// <summary>
        /// Indicates if the ServerlessHandlerClient has been enabled (i.e. populated).
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        /// Indicates if a given ServerlessHandlerClient feature is supported by the Serverless Handler.
        /// </summary>
        public bool HasFeature(string featureName) { return featureName == ServerlessHandlerClientFeatures.TrackJobMeteredExecution; }

        /// <summary>
        /// Sends a job execution metering event to the ServerlessHandler.
        /// </summary>
        public Task TrackJobMeteredExecutionAsync(JobMeteredExecutionDto jobMeteredExecution)
        {
            // If communication is disabled, return a completed task immediately.
            if (!IsEnabled) { return Task.CompletedTask; }

            // The path comes from JobKey, and the whole DTO, JobKey included, goes in the body. A
            // null argument throws here, outside SendAsync's catch.
            var request = new HttpRequestMessage(HttpMethod.Post, $"/api/jobs/{jobMeteredExecution.JobKey}/meteredexecutions")
            {
                Content = new StringContent(
                    JsonSerializer.Serialize(jobMeteredExecution),
                    Encoding.UTF8,
                    "application/json")
            };

            // The returned task completes without error even when sending fails, because SendAsync
            // catches the exception.
            return SendAsync(request);
        }

        // Protected methods.
        protected async Task SendAsync(HttpRequestMessage request, [CallerMemberName] string caller = "")
        {
            try
            {
                // Only the status code is used, and a non-success code is logged like any other
                // rather than thrown.
                var responseMessage = await _socketClient.SendAsync(request);

                Console.WriteLine($"{nameof(ServerlessHandlerClient)}.{caller}: operation returned {responseMessage.StatusCode} code.");
            }
            catch (Exception e)
            {
                // Only the exception message is logged.
                Console.WriteLine($"{nameof(ServerlessHandlerClient)}.{caller}: unhandled exception while processing request.{Environment.NewLine}{e.Message}");
            }
        }

        public void Dispose()
        {
            // The null-conditional call is needed because a disabled client never creates the
            // HttpClient.
            _socketClient?.Dispose();
        }
    }

}
