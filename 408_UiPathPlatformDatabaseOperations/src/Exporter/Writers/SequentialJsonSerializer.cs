/*
 * Produces JSON as a sequence of byte arrays. A subclass queues Action<JsonTextWriter> steps in
 * InitializeWriterActions, and enumeration replays them against a JsonTextWriter over a
 * MemoryStream. The buffered bytes are emitted whenever they reach 81920, and the remainder at the
 * end. The queue is consumed as it runs.
 */
using System.Collections;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;

public abstract class SequentialJsonSerializer : IEnumerable<byte[]>, IDisposable
{
    private readonly MemoryStream _memoryStream;
    private readonly StreamWriter _textWriter;
    private readonly JsonTextWriter _jsonTextWriter;
    private readonly Queue<Action<JsonTextWriter>> _writerActions = new();

    protected SequentialJsonSerializer(Encoding encoding)
    {
        _memoryStream = new MemoryStream();
        _textWriter = new StreamWriter(_memoryStream, encoding);
        _jsonTextWriter = new JsonTextWriter(_textWriter);
    }

    public IEnumerator<byte[]> GetEnumerator()
    {
        InitializeWriterActions();
        while (TryDequeue(out var action))
        {
            action!(_jsonTextWriter);
            // Flush pushes the writer's buffered text into the memory stream, so Position counts
            // every step so far.
            _jsonTextWriter.Flush();
            // The size is checked only after a whole step, so a chunk can exceed 81920. For
            // example, at 81900 bytes a 100-byte value yields one 82000-byte chunk.
            if (_memoryStream.Position >= 81920)
            {
                yield return _memoryStream.ToArray();
                // Rewinding and truncating empties the buffer for the next chunk. The writers keep
                // their nesting state, so the JSON continues seamlessly across chunks.
                _memoryStream.Seek(0, SeekOrigin.Begin);
                _memoryStream.SetLength(0);
            }
        }

        if (_memoryStream.Position > 0)
        {
            yield return _memoryStream.ToArray();
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected abstract void InitializeWriterActions();

    /// <summary>
    /// Null actions are ignored.
    /// </summary>
    protected void AddWriterAction(Action<JsonTextWriter> writerAction)
    {
        if (writerAction != null)
        {
            _writerActions.Enqueue(writerAction);
        }
    }

    /// <summary>
    /// Dequeue throws on an empty queue, and the catch turns that into the loop's stop signal.
    /// </summary>
    private bool TryDequeue(out Action<JsonTextWriter>? action)
    {
        try
        {
            action = _writerActions.Dequeue();
            return true;
        }
        catch
        {
            action = null;
            return false;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;
        ((IDisposable)_jsonTextWriter)?.Dispose();
        _memoryStream?.Dispose();
        _textWriter?.Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
