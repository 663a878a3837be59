/*
 * Extension helpers that copy an object's public properties into an expando object, turn a list
 * into quoted CSV text, deserialize JSON into a result that is null on failure, convert between
 * strings, Guids and streams, split sequences into fixed-size batches, and classify SqlExceptions
 * by error number, class or message. The CSV path runs from ToCsvString through GenerateCSVString
 * to an optional CreateHeader and then CreateRows. Both sort and filter properties the same way,
 * so header and row columns line up. GetDetails flattens an exception tree with GetAllExceptions
 * and formats each exception's Data with GetExceptionData.
 */
using FluentMigrator.Runner;
using Microsoft.Data.SqlClient;
using System.Reflection;
using System.Text;
using UiPath.TestManagementHub.Common.Attributes;
using System.IO;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class FrameworkExtensions
{
    public const int DatabaseGenericErrorCode = 0;
    public const int DatabaseDefaultState = 0;
    public const int DatabaseMinimumErrorClass = 11;
    /// <summary>
    /// Used together with the severity level below: IsSqlUpdateOnReadOnlyDatabaseException needs
    /// both to match.
    /// </summary>
    public const int DatabaseReadOnlyErrorCode = 3906;
    public const int DatabaseConnectionTimeoutErrorCode = 258;
    public const int DatabaseReadOnlyErrorSeverityLevel = 16;

    /// <summary>
    /// The object's public properties as a dynamic object, for telemetry details.
    /// </summary>
    public static System.Dynamic.ExpandoObject ToExpandoObject(this object value)
    {
        var expando = new System.Dynamic.ExpandoObject();
        // Indexers are excluded because GetValue with no index arguments cannot read them.
        foreach (var property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
        {
            ((IDictionary<string, object>)expando)[property.Name] = property.GetValue(value);
        }
        return expando;
    }

    /// <summary>
    /// Finds an entity by its Guid key, from the tracked entities first, else from the database.
    /// </summary>
    public static ValueTask<T> FindByIdAsync<T>(this Microsoft.EntityFrameworkCore.DbSet<T> set, Guid id, CancellationToken ct = default)
        where T : class => set.FindAsync(new object[] { id }, ct);

    public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
    {
        foreach (T item in enumeration)
        {
            action(item);
        }
    }

    public static string ToCsvString<T>(
        this IList<T> list, IList<string> propsToSkip = null, bool addHeader = false)
        where T : class
    {
        return GenerateCSVString(list, propsToSkip, addHeader);
    }
    /// <summary>
    /// A null list gives an empty string; ["a","b"] gives "'a','b'". Quotes already inside the
    /// values are left as they are.
    /// </summary>
    public static string JoinWithSingleQuotes(this List<string> strings, string delimiter = ",") => 
        string.Join(delimiter, (strings ?? new List<string>()).Select(type => $"'{type}'"));

    /// <summary>
    /// Only a missing key gets a new T2; an existing value, even null, is kept.
    /// </summary>
    public static void EnsureDefaultEntryInDictionary<T1, T2>(
        this Dictionary<T1, T2> dictionary,
        T1 key)
        where T2 : new()
    {
        if (!dictionary.ContainsKey(key))
        {
            dictionary[key] = new();
        }
    }

    /// <summary>
    /// Lazy batching: 5 items with size 2 yield [a,b], [c,d], [e]. Size must be positive, or the
    /// first item fails to fit the bucket.
    /// </summary>
    public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(
        this IEnumerable<TSource> source,
        int size)
    {
        TSource[] bucket = null;
        var count = 0;

        foreach (var item in source)
        {
            bucket ??= new TSource[size];

            bucket[count++] = item;

            if (count != size)
            {
                continue;
            }

            yield return bucket;

            // Clearing the bucket makes the next item allocate a fresh array, so a batch already
            // yielded is never overwritten.
            bucket = null;
            count = 0;
        }

        // Return the last bucket with all remaining elements
        if (bucket != null && count > 0)
        {
            // The partly filled array is trimmed so the final batch has no default-valued padding.
            yield return bucket.Take(count).ToArray();
        }
    }

    public static bool IsNullOrWhiteSpace(this string strText) => 
        string.IsNullOrWhiteSpace(strText);

    /// <summary>
    /// False for null or unparseable text; true only when the text parses to Guid.Empty.
    /// </summary>
    public static bool IsEmptyGuid(this string strText) => 
        Guid.TryParse(strText, out var result) && 
        result == Guid.Empty;

    public static Guid? ToGuid(this string strGuid) => Guid.TryParse(strGuid, out var result)
        ? result
        : null;

    /// <summary>
    /// Any exception is swallowed, giving false with null output. JSON text "null" still returns
    /// true with a null output.
    /// </summary>
    public static bool TryDeserializeToObject<T>(
        this string text,
        out T? output)
        where T : class, new()
    {
        var result = false;
        output = null;

        try
        {
            output = JsonConvert.DeserializeObject<T>(text);
            result = true;
        }
        catch
        {
        }

        return result;
    }

    public static T? ConvertToObject<T>(this string text)
        where T : class, new()
    {
        text.TryDeserializeToObject<T>(out var output);
        return output;
    }
    
    /// <summary>
    /// Disposing the reader also disposes the caller's stream.
    /// </summary>
    public static T? ConvertToObject<T>(this Stream stream)
        where T : class, new()
    {
        using var reader = new StreamReader(stream);
        reader.ReadToEnd().TryDeserializeToObject<T>(out var output);
        return output;
    }

    /// <summary>
    /// The writer is flushed but not disposed, since disposing it would close the stream. Position
    /// is reset to 0 so readers start at the beginning. The caller owns the returned stream.
    /// </summary>
    public static Stream ToStream(this string s)
    {
        MemoryStream stream = new();
        StreamWriter writer = new(stream);
        writer.Write(s);
        writer.Flush();
        stream.Position = 0;

        return stream;
    }

    /// <summary>
    /// Each exception in the tree becomes one line followed by a blank line. The text is then cut
    /// to errorLength characters, so 100 keeps the first 100.
    /// </summary>
    public static string GetDetails(this Exception exception, int errorLength = int.MaxValue)
    {
        var formattedException = new StringBuilder();
            
        foreach (var ex in GetAllExceptions(exception))
        {
            var errorDetail = $"ErrorMessage: {ex?.Message} | Data: {GetExceptionData(ex)} | StackTrace: {ex?.StackTrace ?? string.Empty}";
            formattedException.AppendLine(errorDetail);
            formattedException.AppendLine();
        }

        var exceptionDetails = formattedException.ToString();
            
        return exceptionDetails[..Math.Min(errorLength, exceptionDetails.Length)];
    }

    public static bool CheckIfOperationCancelled(this SqlException sqlException) => 
        CheckIfOperationCancelledInternal(sqlException);

    public static bool IsSqlUpdateOnReadOnlyDatabaseException(this Exception ex) => 
        ex is SqlException sqlException &&
        sqlException.Number == DatabaseReadOnlyErrorCode &&
        sqlException.Class == DatabaseReadOnlyErrorSeverityLevel;

    /// <summary>
    /// Returns true if any SqlError message equals the fixed cancellation text, ignoring case.
    /// </summary>
    private static bool CheckIfOperationCancelledInternal(
        SqlException sqlException)
    {
        foreach (SqlError error in sqlException.Errors)
        {
            if (string.Compare(error.Message, "Operation cancelled by user.", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                continue;
            }
                
            return true;
        }

        return false;
    }

    /// <summary>
    /// Depth-first, outer exception first. AggregateException follows all of its InnerExceptions
    /// rather than only InnerException.
    /// </summary>
    private static IEnumerable<Exception> GetAllExceptions(this Exception exception)
    {
        yield return exception;

        if (exception is AggregateException aggregateException)
        {
            foreach (var innerException in aggregateException.InnerExceptions.SelectMany(e => e.GetAllExceptions()))
            {
                yield return innerException;
            }
        }
        else if (exception.InnerException != null)
        {
            foreach (var innerException in exception.InnerException.GetAllExceptions())
            {
                yield return innerException;
            }
        }
    }

    /// <summary>
    /// Each entry becomes "key - json value", and null values serialize as an empty JSON string.
    /// Entries are joined with ", ".
    /// </summary>
    private static string GetExceptionData(Exception? exception)
    {
        var exceptionData = new List<string>();
        if (exception?.Data != null && exception?.Data?.Count > 0)
        {
            foreach (var objKey in exception.Data.Keys)
            {
                exceptionData.Add($"{objKey?.ToString()} - {JsonConvert.SerializeObject(exception.Data[objKey] ?? string.Empty)}");
            }
        }

        return string.Join(", ", exceptionData);
    }

    private static void CreateHeader<T>(StringBuilder sb, IList<string> propsToSkip)
    {
        // Properties without OrderAttribute sort as 0, and OrderBy is stable, so ties keep
        // reflection order.
        IList<PropertyInfo> props = typeof(T).GetProperties().OrderBy(
            (PropertyInfo prop) => prop.GetCustomAttribute<OrderAttribute>()?.Order ?? 0).ToList();

        if (propsToSkip?.Any() ?? false)
        {
            props = props.Where(
                (PropertyInfo prop) => !propsToSkip.Contains(prop.Name)).ToList();
        }

        // Every column but the last ends with a comma. The last ends with a newline, which needs
        // at least one property left after skipping.
        for (int i = 0; i < props.Count() - 1; i++)
        {
            sb.Append($"\"{props[i].Name}\",");
        }

        PropertyInfo lastProp = props[props.Count() - 1];
        sb.Append($"\"{lastProp.Name.ToString()}\"{Environment.NewLine}");
    }

    private static void CreateRows<T>(IList<T> items, StringBuilder sb, IList<string> propsToSkip)
    {
        // Same ordering and filtering as CreateHeader, so each value lands under its header
        // column.
        IList<PropertyInfo> props = typeof(T).GetProperties().OrderBy(
            (PropertyInfo prop) => prop.GetCustomAttribute<OrderAttribute>()?.Order ?? 0).ToList();

        if (propsToSkip?.Any() ?? false)
        {
            props = props.Where(
                (PropertyInfo prop) => !propsToSkip.Contains(prop.Name)).ToList();
        }

        // An empty list adds no rows, giving just the header or an empty string.
        foreach (T item in items)
        {
            for (int i = 0; i < props.Count() - 1; i++)
            {
                PropertyInfo prop = props[i];
                sb.Append($"\"{GetPropertyValue(prop.GetValue(item))}\",");
            }

            PropertyInfo lastProp = props[props.Count() - 1];
            sb.Append($"\"{GetPropertyValue(lastProp.GetValue(item))}\"{Environment.NewLine}");
        }
    }

    private static string GetPropertyValue(object objValue)
    {
        // Null becomes an empty field, and double quotes turn into single quotes so a value cannot
        // close its own quoted field.
        return (objValue ?? string.Empty).ToString().Replace("\"", "\'");
    }

    /// <summary>
    /// The header, when requested, is written before the rows into the same builder.
    /// </summary>
    private static string GenerateCSVString<T>(IList<T> items, IList<string> propsToSkip, bool addHeader)
    {
        var sb = new StringBuilder();
        if (addHeader)
        {
            CreateHeader<T>(sb, propsToSkip);
        }

        CreateRows(items, sb, propsToSkip);

        return sb.ToString();
    }
}
