/*
 * Describes a table-valued parameter: its key type and key name, plus a callback that builds a
 * DbParameter from a name and KeyValue items.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess
{
    public interface ITvpSqlObject
    {
        public Type KeyType { get; }
        public string KeyName { get; }
        public Func<string, IEnumerable<KeyValue>, DbParameter> OnBuildParam { get; }
    }

}
