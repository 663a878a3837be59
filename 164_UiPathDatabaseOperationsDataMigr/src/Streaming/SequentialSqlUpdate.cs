/*
 * Writes a stream into one column of one table row through a series of UPDATE statements, one per
 * chunk read from the stream. The row is picked by the watermark's column and value pairs, which
 * become an AND-joined WHERE clause bound to @key0, @key1 and so on. String columns are read as
 * text chunks, while other types pass through a Base64 decoding stream and are sent as binary
 * chunks. The first chunk replaces the column value and later chunks append to it, and the wrapped
 * stream's checksum is returned at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;

namespace UiPath.DatabaseOperations.DataMigration.Streaming;

internal class SequentialSqlUpdateParameters
{
    public string TableName { get; set; }

    public string ColumnName { get; set; }

    public DbType ColumnDbType { get; set; }

    /// <summary>
    /// Each column and value pair of this watermark adds one equality condition that selects the
    /// row to update.
    /// </summary>
    public TableWatermark TargetWatermark { get; set; }
}

internal class SequentialSqlUpdate
{
    private const string UpdateSqlTemplate =
        @"
UPDATE
    [{0}]
SET
    {1}
WHERE
    {2}";

    private const string InitialUpdate = "[{0}] = @value";
    private const string SequentialUpdate = "[{0}].WRITE(@value, NULL, NULL)";

    private readonly ISqlQueryExecutor _queryExecutor;

    public SequentialSqlUpdate(ISqlQueryExecutor queryExecutor)
    {
        _queryExecutor = queryExecutor;
    }

    /// <summary>
    ///     Performs sequential updates on a DB column based on the contents of a stream.
    /// </summary>
    /// <param name="parameters">Sequential SQL update parameters.</param>
    /// <param name="source">Source stream.</param>
    /// <param name="bufferSize">Sequential read buffer size.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Checksum of the data read from the source stream.</returns>
    public async Task<string> UpdateFromStreamAsync(
        SequentialSqlUpdateParameters parameters,
        Stream source,
        int bufferSize = 80 * 1024,
        CancellationToken ct = default)
    {
        var condition = GenerateWhereClauseForWatermark(parameters.TargetWatermark);
        var initialUpdate = true;

        BaseChecksummedStream stream = parameters.ColumnDbType == DbType.String
            ? new ChecksummedStream(source)
            : new Base64Stream(source, BinaryOperation.Decode);

        await foreach (var paramValue in SequentialUpdateParametersAsync(stream, bufferSize, parameters.ColumnDbType,
                           ct))
        {
            // Only the first chunk overwrites the column, and each later chunk appends. An empty
            // stream yields no chunks, so no UPDATE runs and the column keeps its old value.
            var update = string.Format(initialUpdate ? InitialUpdate : SequentialUpdate,
                EscapeIdentifier(parameters.ColumnName));
            var query = new SqlQuery(string.Format(UpdateSqlTemplate, EscapeIdentifier(parameters.TableName), update,
                condition));
            // The key parameters are rebuilt for every query because each SqlQuery carries its own
            // parameter list.
            query.CommandParams.AddRange(GenerateParametersForWatermark(parameters.TargetWatermark));
            query.CommandParams.Add(paramValue);

            // The chunk is written before the next one is read, so a chunk buffer that the reader
            // reuses is not overwritten while it is still in use.
            await _queryExecutor.ExecuteNonQueryAsync(query, ct);

            initialUpdate = false;
        }

        return stream.Checksum;
    }

    private static string EscapeIdentifier(string name)
    {
        // Doubling "]" keeps the name inside its brackets; for example, "a]b" becomes "a]]b".
        return name?.Replace("]", "]]");
    }

    private static string GenerateWhereClauseForWatermark(TableWatermark watermark)
    {
        // WHERE [column0] = @key0 AND [column1] = @key1 AND ... AND [columnN] = @keyN

        var conditions = watermark.Select((x, i) => $"[{EscapeIdentifier(x.ColumnName)}] = @key{i}");

        // For watermark columns Id and Part this gives "[Id] = @key0 AND [Part] = @key1", and the
        // indexes match GenerateParametersForWatermark.
        return string.Join(" AND ", conditions);
    }

    private static IEnumerable<SqlQueryParam> GenerateParametersForWatermark(TableWatermark watermark)
    {
        // @key0, @key1, @key2, ...

        return watermark.Select((x, i) => new SqlQueryParam($"key{i}", x.Value));
    }

    private static async IAsyncEnumerable<SqlQueryParam> SequentialUpdateParametersAsync(
        Stream source,
        int bufferSize,
        DbType columnType,
        [EnumeratorCancellation] CancellationToken token)
    {
        // leaveOpen is true so that disposing the reader leaves the checksummed stream open for
        // the caller to read its checksum.
        if (columnType == DbType.String)
        {
            using var reader = new TextSequentialStreamReader(source, bufferSize, leaveOpen: true);
            await foreach (var buffer in reader.GetNextChunkAsync(token))
                yield return new SqlQueryParam("value", buffer, DbType.String);
        }
        else
        {
            using var reader = new BinarySequentialStreamReader(source, bufferSize, leaveOpen: true);
            await foreach (var buffer in reader.GetNextChunkAsync(token))
                yield return new SqlQueryParam("value", buffer, DbType.Binary);
        }
    }
}
