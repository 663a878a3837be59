using System.Data.Common;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess;

/// <summary>
/// Encapsulates the information needed to define a <em>table-valued parameter (TVP)</em> used as a <em>Source</em> in SQL queries or statements.
/// </summary>
public class TvpSqlObject : ITvpSqlObject
{
    /// <summary>
    /// The key column type and name describe a single-key table-valued parameter. The callback
    /// builds the DbParameter from a name and its key values.
    /// </summary>
    public TvpSqlObject(Type keyType,
        Func<string, IEnumerable<KeyValue>, DbParameter> onBuildParam,
        string keyName = "Key")
    {
        KeyType = keyType;
        KeyName = keyName;
        OnBuildParam = onBuildParam;
    }

    /// <summary>
    /// Gets the Key column type.
    /// </summary>
    public Type KeyType { get; }

    /// <summary>
    /// Gets the Key column name; may be null.<br/>
    /// If it's not provided, the column name will be <c>Key</c> by default.
    /// </summary>
    public string KeyName { get; }
    
    public Func<string, IEnumerable<KeyValue>, DbParameter> OnBuildParam { get; }
}
