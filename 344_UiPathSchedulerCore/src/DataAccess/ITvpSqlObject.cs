/*
 * Table-valued parameter description: key type and name, and a builder from a string and key
 * values to a DbParameter.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace UiPath.Scheduler.Core.DataAccess
{
    public interface ITvpSqlObject
    {
        Type KeyType { get; }
        string KeyName { get; }

        Func<string, IEnumerable<KeyValue>, DbParameter> OnBuildParam { get; }
    }
}
