using System.Collections.Generic;
using System.Threading;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  /// <summary>
  /// Reads a source chunk by chunk, in order.
  /// </summary>
  public interface ISequentialReader<T>
  {
    IAsyncEnumerable<T[]> GetNextChunkAsync(CancellationToken token);
  }
}
