using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.Streaming;

/// <summary>
///     This class implements a generic synchronous data stream that
///     is capable of transferring data from a given <see cref="TextReader"/>.
/// </summary>
public class TextDataStream : BaseTextDataStream
{
    private readonly TextReader _reader;

    /// <summary>
    ///     Initializes the class.
    /// </summary>
    /// <param name="reader">
    ///     <see cref="TextReader"/> from which the stream is being read.
    /// </param>
    public TextDataStream(TextReader reader)
    {
        _reader = reader;
    }

    /// <summary>
    /// Keeps reading until count chars are filled or the reader reports end of data, since one
    /// ReadAsync call can return fewer chars than requested.
    /// </summary>
    protected override async Task<int> ReadFromSourceAsync(
        char[] buffer,
        int offset,
        int count,
        CancellationToken cancellationToken)
    {
        var total = 0;
        var requestCharsCount = count;

        do
        {
            var read = await _reader.ReadAsync(buffer, offset, requestCharsCount);
            if (read == 0) break;

            // Moves the offset and shrinks the request so that the next read fills the rest of the
            // buffer without overwriting what is already read.
            if (read < requestCharsCount)
            {
                requestCharsCount -= read;
                offset += read;
            }

            total += read;
        } while (total < count);

        return total;
    }

    protected override void Dispose(bool disposing)
    {
        if (Disposed) return;

        if (disposing) _reader?.Dispose();

        base.Dispose(disposing);
    }
}
