using System.Text;
using UiPath.DatabaseOperations.DataMigration.Streaming;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Utility;

/// <summary>
/// A read-only stream whose bytes come from <see cref="GetNext"/> while <see cref="HasMoreData"/>
/// holds; every byte handed out goes into the checksum of the named hash algorithm, which can be
/// read once the stream is consumed.
/// </summary>
public abstract class CheckedsummedStream : BaseChecksummedStream
{
    protected CheckedsummedStream(string hashAlgorithmName, Encoding encoding) : base(hashAlgorithmName, encoding)
    {
    }

    /// <summary>
    /// At most count bytes; fewer only where the data ends or a character doesn't fit.
    /// </summary>
    protected abstract IEnumerable<byte> GetNext(int count);

    protected abstract bool HasMoreData();

    protected override Task<int> ReadAsyncInternal(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var read = 0;
        while (read < count && HasMoreData())
        {
            var before = read;
            foreach (var next in GetNext(count - read))
            {
                buffer[offset + read++] = next;
            }

            if (read == before)
            {
                break;
            }
        }

        EndReached = !HasMoreData();
        return Task.FromResult(read);
    }
}
