/*
 * Produces JSON text on demand from a sequence of writer actions and passes it to
 * BaseTextDataStream as chars. Each action writes through a JsonTextWriter into a StringBuilder.
 * ReadFromSourceAsync first hands out text left in the builder, then runs further actions until
 * the builder holds at least the requested count or the actions run out. _leftoverIndex marks how
 * much of the builder has already been handed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public class JsonStream : BaseTextDataStream
  {
    private int _leftoverIndex;

    private readonly TextWriter _textWriter;
    private readonly JsonTextWriter _jsonTextWriter;
    private readonly StringBuilder _builder;
    private readonly IEnumerator<Func<JsonTextWriter, CancellationToken, Task>> _actionsEnumerator;

    public JsonStream(IEnumerable<Func<JsonTextWriter, CancellationToken, Task>> writerActions)
    {
      _builder = new StringBuilder();
      _textWriter = new StringWriter(_builder);
      _jsonTextWriter = new JsonTextWriter(_textWriter);

      _actionsEnumerator = writerActions.GetEnumerator();
      _leftoverIndex = 0;
    }

    protected override async Task<int> ReadFromSourceAsync(char[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      var charsToRead = count;
      var internalOffset = offset;
      int totalRead = 0;

      // Copies builder text from _leftoverIndex onward; once everything is handed out, the builder
      // is cleared so later actions write from index 0.
      if (_leftoverIndex <= _builder.Length)
      {
        var consumed = ConsumeLeftovers(buffer, internalOffset, charsToRead);
        charsToRead -= consumed;
        internalOffset += consumed;

        totalRead = consumed;
      }

      if (charsToRead == 0)
      {
        return totalRead;
      }

      // Actions run lazily, one per MoveNext, and null entries are skipped but still advance the
      // enumerator. Flushing after each action puts its output in the builder before the length
      // check.
      while (charsToRead > 0 && _actionsEnumerator.MoveNext())
      {
        if (_actionsEnumerator.Current != null)
        {
          await _actionsEnumerator.Current(_jsonTextWriter, cancellationToken);
          await _jsonTextWriter.FlushAsync(cancellationToken);
        }

        if (_builder.Length >= charsToRead)
        {
          break;
        }
      }

      // Copies up to charsToRead chars from the start of the builder and records that length as
      // _leftoverIndex. For example, 5000 built chars with 4096 requested copies 4096, and the
      // next call hands out the remaining 904 and clears the builder.
      var toBeCopied = Math.Min(charsToRead, _builder.Length);
      _builder.CopyTo(0, buffer, internalOffset, toBeCopied);

      _leftoverIndex = toBeCopied;
      totalRead += toBeCopied;

      return totalRead;
    }

    protected override void Dispose(bool disposing)
    {
      if (Disposed)
      {
        return;
      }

      // Disposes both writers, empties the builder and disposes the action enumerator before the
      // base disposal.
      if (disposing)
      {
        ((IDisposable)_jsonTextWriter)?.Dispose();
        _textWriter?.Dispose();
        _builder.Clear();
        _actionsEnumerator.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Returns how many chars were copied into the buffer.
    /// </summary>
    private int ConsumeLeftovers(char[] buffer, int offset, int count)
    {
      var toRead = Math.Min(_builder.Length - _leftoverIndex, count);
      _builder.CopyTo(_leftoverIndex, buffer, offset, toRead);
      _leftoverIndex += toRead;

      if (_leftoverIndex >= _builder.Length)
      {
        _builder.Clear();
      }

      return toRead;
    }
  }
}
