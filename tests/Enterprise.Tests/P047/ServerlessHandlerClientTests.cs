using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UiPath.Serverless.Handler.Client;
using UiPath.Serverless.Handler.Client.Dto;
using Xunit;

namespace Enterprise.Tests.P047
{
    /// <summary>
    /// The handler side is played by a one-request HTTP server on a Unix socket.
    /// </summary>
    public class ServerlessHandlerClientTests
    {
        private const string ContextVariable = "UIPATH_SERVERLESS_CONTEXT";

        [Fact]
        public async Task Metered_execution_is_posted_as_json_to_the_jobs_route_over_the_socket()
        {
            var socketPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sock");
            using var listener = Listen(socketPath);
            Environment.SetEnvironmentVariable(ContextVariable, "1");
            try
            {
                using var client = new ServerlessHandlerClient(socketPath);
                var execution = new JobMeteredExecutionDto
                {
                    Id = Guid.NewGuid(),
                    JobKey = Guid.NewGuid(),
                    StartTime = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                    EndTime = new DateTime(2024, 1, 2, 3, 5, 5, DateTimeKind.Utc),
                };
                var request = ServeOneAsync(listener, "202 Accepted");

                await client.TrackJobMeteredExecutionAsync(execution);

                var (head, body) = await request;
                Assert.True(client.IsEnabled);
                Assert.True(client.HasFeature(ServerlessHandlerClientFeatures.TrackJobMeteredExecution));
                Assert.False(client.HasFeature("trackjobmeteredexecution"));
                Assert.StartsWith($"POST /api/jobs/{execution.JobKey}/meteredexecutions HTTP/1.1", head);
                using var json = JsonDocument.Parse(body);
                Assert.Equal(execution.Id, json.RootElement.GetProperty("id").GetGuid());
                Assert.Equal(execution.JobKey, json.RootElement.GetProperty("jobKey").GetGuid());
                Assert.Equal("2024-01-02T03:04:05Z", json.RootElement.GetProperty("startTime").GetString());
                Assert.Equal("2024-01-02T03:05:05Z", json.RootElement.GetProperty("endTime").GetString());
            }
            finally
            {
                Environment.SetEnvironmentVariable(ContextVariable, null);
                File.Delete(socketPath);
            }
        }

        [Fact]
        public async Task Failed_or_refused_report_does_not_fault_the_caller()
        {
            var socketPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sock");
            var listener = Listen(socketPath);
            Environment.SetEnvironmentVariable(ContextVariable, "1");
            try
            {
                using var client = new ServerlessHandlerClient(socketPath);
                var request = ServeOneAsync(listener, "500 Internal Server Error");
                await client.TrackJobMeteredExecutionAsync(new JobMeteredExecutionDto { JobKey = Guid.NewGuid() });
                await request;

                // the handler is gone: the connection is refused
                listener.Dispose();
                await client.TrackJobMeteredExecutionAsync(new JobMeteredExecutionDto { JobKey = Guid.NewGuid() });
            }
            finally
            {
                Environment.SetEnvironmentVariable(ContextVariable, null);
                listener.Dispose();
                File.Delete(socketPath);
            }
        }

        [Fact]
        public async Task Client_stays_off_outside_a_serverless_context_or_without_its_socket()
        {
            var socketPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sock");
            using (var listener = Listen(socketPath))
            {
                using var outside = new ServerlessHandlerClient(socketPath);
                Assert.False(outside.IsEnabled);
                await outside.TrackJobMeteredExecutionAsync(new JobMeteredExecutionDto());
            }
            File.Delete(socketPath);

            Environment.SetEnvironmentVariable(ContextVariable, "1");
            try
            {
                using var noSocket = new ServerlessHandlerClient(socketPath);
                Assert.False(noSocket.IsEnabled);
                await noSocket.TrackJobMeteredExecutionAsync(new JobMeteredExecutionDto());
            }
            finally
            {
                Environment.SetEnvironmentVariable(ContextVariable, null);
            }
        }

        private static Socket Listen(string socketPath)
        {
            var listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            listener.Bind(new UnixDomainSocketEndPoint(socketPath));
            listener.Listen(1);
            return listener;
        }

        /// <summary>
        /// Reads one request (head and Content-Length body) and answers it with the given status.
        /// </summary>
        private static async Task<(string Head, string Body)> ServeOneAsync(Socket listener, string status)
        {
            using var connection = await listener.AcceptAsync();
            var received = new MemoryStream();
            var buffer = new byte[4096];
            string head = null;
            var bodyLength = 0;
            while (head == null || received.Length < head.Length + 4 + bodyLength)
            {
                var read = await connection.ReceiveAsync(buffer, SocketFlags.None);
                if (read == 0)
                {
                    break;
                }
                received.Write(buffer, 0, read);
                var text = Encoding.UTF8.GetString(received.ToArray());
                var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head == null && end >= 0)
                {
                    head = text.Substring(0, end);
                    foreach (var line in head.Split("\r\n"))
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            bodyLength = int.Parse(line.Substring("Content-Length:".Length).Trim());
                        }
                    }
                }
            }
            await connection.SendAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"), SocketFlags.None);
            var all = Encoding.UTF8.GetString(received.ToArray());
            return (head, all.Substring(head.Length + 4));
        }
    }
}
