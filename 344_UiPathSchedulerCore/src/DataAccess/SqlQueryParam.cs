using System.Data;
using System.Data.Common;

namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// A query parameter with a name, a value, and optional type details or a custom builder.
/// </summary>
public class SqlQueryParam
{
    public SqlQueryParam(string name, object value, Type type = null)
        : this(name, value)
    {
        // The runtime type of the value wins over the given type, which is used only when the
        // value is null.
        Type = value?.GetType() ?? type;
    }

    public SqlQueryParam(
        string name,
        IEnumerable<KeyValue> value,
        Func<string, IEnumerable<KeyValue>, DbParameter> onBuildParam)
        : this(name, value)
    {
        // Values for a table-valued parameter. The DbParameter is built by the callback, and
        // DbType is set to Object as a marker for this case.
        OnBuildParam = onBuildParam;
        DbType = System.Data.DbType.Object;
    }

    public SqlQueryParam(string name, object value, DbType dbType, int? precision = null, int? scale = null)
        : this(name, value)
    {
        Type = value?.GetType();
        DbType = dbType;
        Precision = precision;
        Scale = scale;
    }

    private SqlQueryParam(string name, object value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; }
    public object Value { get; }
    public Type Type { get; }
    public DbType? DbType { get; }
    public int? Precision { get; }
    public int? Scale { get; }
    
    public Func<string, IEnumerable<KeyValue>, DbParameter> OnBuildParam { get; }
}
