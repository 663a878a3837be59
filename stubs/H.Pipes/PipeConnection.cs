// Stand-in for the pipe library's connection: one connected pipe stream carrying messages, each
// sent as a 4-byte little-endian length followed by the formatted message.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;

namespace H.Pipes
{
    internal sealed class PipeConnection<T> : IDisposable
    {
        private readonly PipeStream _stream;
        private readonly IFormatter _formatter;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        public PipeConnection(PipeStream stream, IFormatter formatter)
        {
            _stream = stream;
            _formatter = formatter;
        }

        public bool IsConnected => _stream.IsConnected;

        /// <summary>Reads messages until the other side closes the pipe.</summary>
        public async Task ReadLoopAsync(Action<T> onMessage)
        {
            var header = new byte[4];
            while (await ReadExactlyAsync(header).ConfigureAwait(false))
            {
                var body = new byte[BitConverter.ToInt32(header, 0)];
                if (!await ReadExactlyAsync(body).ConfigureAwait(false))
                {
                    return;
                }

                onMessage(_formatter.Deserialize<T>(body));
            }
        }

        public async Task WriteAsync(T message)
        {
            var body = _formatter.Serialize(message);
            var frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);

            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await _stream.WriteAsync(frame, 0, frame.Length).ConfigureAwait(false);
                await _stream.FlushAsync().ConfigureAwait(false);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private async Task<bool> ReadExactlyAsync(byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = await _stream.ReadAsync(buffer, read, buffer.Length - read).ConfigureAwait(false);
                if (count == 0)
                {
                    return false;
                }

                read += count;
            }

            return true;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
