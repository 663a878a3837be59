/*
 * Presents optional initial text, followed by the text of a reader or stream, as encoded bytes for
 * the CheckedsummedStream base. GetNext returns a batch sized to fit the requested byte count
 * without splitting a character's encoding. The initial text is drained first, tracked by
 * _contentPosition across calls. The reader is then consumed with Peek before Read, so a character
 * that does not fit stays for the next call. One constructor wraps another RawDataStream and
 * reuses its reader, stream and encoding with new initial text.
 */
using System.Text;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;

public class RawDataStream : CheckedsummedStream
{
    private readonly Stream _sourceStream;
    private readonly TextReader _sourceReader;
    private readonly char[] _initialContent;
    private readonly Encoding _encoding;
    /// <summary>
    /// Index of the next unread char in _initialContent; it persists between GetNext calls.
    /// </summary>
    private int _contentPosition;

    public RawDataStream(Stream stream, string? initialContent = null)
        : this(
            stream,
            initialContent,
            DefaultValues.Hashing.HashingAlgorithmName,
            DefaultValues.Encoding)
    {
    }

    /// <summary>
    /// The chained constructor has already set up hashing, encoding and the initial content.
    /// _sourceStream is kept so Dispose can close it along with the reader.
    /// </summary>
    public RawDataStream(Stream stream, string? initialContent, string hashAlgorithmName, Encoding encoding)
        : this(initialContent, hashAlgorithmName, encoding)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (!stream.CanRead)
        {
            throw new ArgumentException("The provided stream cannot be read", nameof(stream));
        }

        _sourceStream = stream;
        _sourceReader = new StreamReader(stream, encoding);
    }

    public RawDataStream(TextReader reader, string? initialContent = null)
        : this(
            reader,
            initialContent,
            DefaultValues.Hashing.HashingAlgorithmName,
            DefaultValues.Encoding)
    {
    }

    /// <summary>
    /// No stream is stored here, so Dispose closes only the given reader.
    /// </summary>
    public RawDataStream(TextReader reader, string? initialContent, string hashAlgorithmName, Encoding encoding)
        : this(initialContent, hashAlgorithmName, encoding)
    {
        _sourceReader = reader ?? throw new ArgumentNullException(nameof(reader));
    }

    public RawDataStream(string content)
        : this(content, DefaultValues.Hashing.HashingAlgorithmName, DefaultValues.Encoding)
    {
    }

    /// <summary>
    /// Null content gives an empty buffer. Without a reader, GetNext yields only this text and then
    /// stops.
    /// </summary>
    public RawDataStream(string content, string hashAlgorithm, Encoding encoding) : base(hashAlgorithm, encoding)
    {
        if (hashAlgorithm == null)
        {
            throw new ArgumentNullException(nameof(hashAlgorithm));
        }

        _initialContent = content?.ToCharArray() ?? Array.Empty<char>();
        _encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
    }

    public RawDataStream(RawDataStream inner, string initialContent)
        : this(inner, initialContent, DefaultValues.Hashing.HashingAlgorithmName)
    {
    }

    /// <summary>
    /// The inner instance's reader and stream are shared, so disposing either instance disposes
    /// them for both. The inner instance's initial content and position are not carried over, and
    /// the new text starts at position 0.
    /// </summary>
    public RawDataStream(RawDataStream inner, string initialContent, string hashAlgorithmName) : base(
        hashAlgorithmName,
        inner._encoding)
    {
        if (initialContent == null)
        {
            throw new ArgumentNullException(nameof(initialContent));
        }

        _sourceReader = inner._sourceReader;
        _sourceStream = inner._sourceStream;
        _initialContent = initialContent.ToCharArray();
        _encoding = inner._encoding;
    }

    /// <summary>
    /// Example under UTF-8 with count 5 and initial text "aé€": 'a' brings the tally to 1 and 'é'
    /// brings it to 3. '€' would make 6, so the call ends with 3 bytes and '€' is emitted next
    /// time. A call returns nothing when the next character alone needs more than count bytes.
    /// </summary>
    protected override IEnumerable<byte> GetNext(int count)
    {
        var bytesRead = 0;
        while (_contentPosition < _initialContent.Length)
        {
            // A surrogate pair is encoded as one unit.
            var characterLength = _contentPosition + 1 < _initialContent.Length
                && char.IsSurrogatePair(_initialContent[_contentPosition], _initialContent[_contentPosition + 1]) ? 2 : 1;
            var nextInitialCharacter = new string(_initialContent, _contentPosition, characterLength);
            // The tally is raised before the check. This is harmless because exceeding count ends
            // the whole call.
            bytesRead += _encoding.GetByteCount(nextInitialCharacter);
            if (bytesRead > count)
            {
                yield break;
            }

            foreach (var nextByte in _encoding.GetBytes(nextInitialCharacter))
            {
                yield return nextByte;
            }

            _contentPosition += characterLength;
        }

        // With only string content, the call ends once the initial text is drained.
        if (_sourceReader == null)
        {
            yield break;
        }

        // This runs at least once, even when the initial text filled count exactly; the size check
        // then stops it before anything is read.
        do
        {
            var peeked = _sourceReader.Peek();
            if (peeked == -1)
            {
                yield break;
            }

            // A surrogate pair is encoded as one unit, so a high surrogate is measured with a low
            // one before either is read.
            var nextCharacter = ((char)peeked).ToString();
            var peekedCharacterLength = _encoding.GetByteCount(char.IsHighSurrogate((char)peeked) ? nextCharacter + '\uDC00' : nextCharacter);
            if (peekedCharacterLength + bytesRead > count)
            {
                yield break;
            }

            _sourceReader.Read();
            if (char.IsHighSurrogate((char)peeked) && char.IsLowSurrogate((char)_sourceReader.Peek()))
            {
                nextCharacter += (char)_sourceReader.Read();
            }

            bytesRead += peekedCharacterLength;
            foreach (var nextByte in _encoding.GetBytes(nextCharacter))
            {
                yield return nextByte;
            }
        }
        while (bytesRead < count);
    }

    /// <summary>
    /// True while initial text remains or the reader still has a character to read.
    /// </summary>
    protected override bool HasMoreData()
    {
        if (_initialContent.Any() && _contentPosition < _initialContent.Length)
        {
            return true;
        }

        return _sourceReader != null && _sourceReader.Peek() != -1;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _sourceReader?.Dispose();
            _sourceStream?.Dispose();
        }

        base.Dispose(disposing);
    }
}
