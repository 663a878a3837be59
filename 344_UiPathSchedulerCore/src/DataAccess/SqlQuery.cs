using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// Holds the command text plus a parameter list that mixes SqlQueryParam descriptions and
/// ready-made DbParameter objects.
/// </summary>
public class SqlQuery
{
    public List<object> CommandParams { get; } = new();

    public SqlQuery()
    {
    }

    public SqlQuery(string commandText)
        : this()
    {
        CommandText = commandText;
    }

    public string CommandText { get; internal set; }

    public SqlQuery AddParameter<T>(string name, T value)
    {
        // A KeyValue is unwrapped so the parameter is typed by the key's type and not as KeyValue.
        if (value is KeyValue kv)
        {
            return AddParameter(name, kv.Value, kv.Type);
        }

        return AddParameter(name, value, typeof(T));
    }

    public SqlQuery AddParameter<T>(string name, T value, IDbTypeInfo dbTypeInfo)
    {
        CommandParams.Add(new SqlQueryParam(name, value, dbTypeInfo.DbType, dbTypeInfo.Precision, dbTypeInfo.Scale));
        return this;
    }

    public SqlQuery AddParameter(string name, IEnumerable<KeyValue> values, Func<string, IEnumerable<KeyValue>, DbParameter> onBuildParam)
    {
        CommandParams.Add(new SqlQueryParam(name, values, onBuildParam));
        return this;
    }

    public SqlQuery AddParameter(DbParameter dbParameter)
    {
        CommandParams.Add(dbParameter);
        return this;
    }

    private SqlQuery AddParameter(string name, object value, Type valueType)
    {
        CommandParams.Add(new SqlQueryParam(name, value, valueType));
        return this;
    }

    public string BuildInsertValuesAndAddParameters<T>(string parameterFormat, IEnumerable<T> values)
    {
        var sb = new StringBuilder();
        var i = 0;
        foreach (var item in values)
        {
            if (sb.Length > 0)
                sb.Append(", ");

            // The index is passed to string.Format, so parameterFormat needs a {0} placeholder to
            // keep the names distinct.
            var paramName = string.Format(parameterFormat, i);
            AddParameter(paramName, item);
            sb.Append($"(@{paramName})");
            i++;
        }

        return sb.ToString();
    }
}
