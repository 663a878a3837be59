using System;
using System.Collections.Generic;
using System.Data.Common;

namespace UiPath.TestManagementHub.WebApiCommon.SqlServer;

internal static class DbCommandParameters
{
    /// <summary>
    /// Adds the values as the command's parameters, each name with its '@' and a null as DBNull.
    /// </summary>
    public static void AddParameters(this DbCommand command, IDictionary<string, object> sqlParameters)
    {
        foreach (var (name, value) in sqlParameters ?? new Dictionary<string, object>())
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
