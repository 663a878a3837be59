// Stand-in for the pipe library's server: listens on a named pipe, takes any number of clients,
// raises an event per message received and writes a message to every connected client.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeServer<T> : IDisposable
    {
        private readonly List<PipeConnection<T>> _connections = new List<PipeConnection<T>>();
        private readonly IFormatter _formatter;
        private NamedPipeServerStream _listening;
        private bool _disposed;

        /// <param name="formatter">The binary formatter when null.</param>
        public PipeServer(string pipeName, IFormatter formatter = null)
        {
            PipeName = pipeName;
            _formatter = formatter ?? new BinaryFormatter();
        }

        public string PipeName { get; }

        public bool IsStarted { get; private set; }

        public event EventHandler<ConnectionEventArgs<T>> ClientConnected;

        public event EventHandler<ConnectionEventArgs<T>> ClientDisconnected;

        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;

        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>Completes once the pipe is open for clients.</summary>
        public Task StartAsync()
        {
            _listening = CreateStream();
            IsStarted = true;
            _ = Task.Run(AcceptLoopAsync);
            return Task.CompletedTask;
        }

        /// <summary>Writes the message to every client connected now.</summary>
        public async Task WriteAsync(T message)
        {
            PipeConnection<T>[] connections;
            lock (_connections)
            {
                connections = _connections.Where(c => c.IsConnected).ToArray();
            }

            foreach (var connection in connections)
            {
                await connection.WriteAsync(message).ConfigureAwait(false);
            }
        }

        private NamedPipeServerStream CreateStream() =>
            new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        private async Task AcceptLoopAsync()
        {
            while (!_disposed)
            {
                var stream = _listening;
                try
                {
                    await stream.WaitForConnectionAsync().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    if (!_disposed)
                    {
                        ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
                    }

                    return;
                }

                if (_disposed)
                {
                    stream.Dispose();
                    return;
                }

                _listening = CreateStream();
                var connection = new PipeConnection<T>(stream, _formatter);
                lock (_connections)
                {
                    _connections.Add(connection);
                }

                _ = Task.Run(() => ServeAsync(connection));
            }
        }

        private async Task ServeAsync(PipeConnection<T> connection)
        {
            ClientConnected?.Invoke(this, new ConnectionEventArgs<T>(PipeName));
            try
            {
                await connection.ReadLoopAsync(message =>
                    MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(PipeName, message))).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                if (!_disposed)
                {
                    ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
                }
            }
            finally
            {
                lock (_connections)
                {
                    _connections.Remove(connection);
                }

                connection.Dispose();
                ClientDisconnected?.Invoke(this, new ConnectionEventArgs<T>(PipeName));
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _listening?.Dispose();
            lock (_connections)
            {
                foreach (var connection in _connections)
                {
                    connection.Dispose();
                }

                _connections.Clear();
            }
        }
    }
}
