// Stand-in for the maker's data-operations library: what a database is (its connection, schema and
// the table types that carry key sets).
using System.Data.Common;

namespace UiPath.DataOperations.Core.Model
{
    using UiPath.DataOperations.Core.Model.Tvps;

    public class DbMetadata
    {
        public DbMetadata(string connectionString, string connectionName, string schemaName,
            IEnumerable<IKeyTvpDbObject> keyTvpDbObjects, IEnumerable<ICollectionTvpDbObject> collectionTvpDbObjects)
        {
            ConnectionString = connectionString;
            ConnectionName = connectionName;
            SchemaName = schemaName;
            KeyTvpDbObjects = keyTvpDbObjects.ToList();
            CollectionTvpDbObjects = collectionTvpDbObjects.ToList();
        }

        public string ConnectionString { get; }

        public string ConnectionName { get; }

        public string SchemaName { get; }

        public IReadOnlyList<IKeyTvpDbObject> KeyTvpDbObjects { get; }

        public IReadOnlyList<ICollectionTvpDbObject> CollectionTvpDbObjects { get; }
    }
}

namespace UiPath.DataOperations.Core.Model.Tvps
{
    /// <summary>
    /// A table type of one key column, and how a parameter of it is built from a set of keys.
    /// </summary>
    public interface IKeyTvpDbObject
    {
        Type KeyType { get; }
    }

    public interface ICollectionTvpDbObject
    {
    }

    public class KeyTvpDbObject<TKey> : IKeyTvpDbObject
    {
        public KeyTvpDbObject(Func<string, IEnumerable<TKey>, DbParameter> createParameter, string schemaName,
            string connectionName, string typeName, string keyColumnName)
        {
            CreateParameter = createParameter;
            SchemaName = schemaName;
            ConnectionName = connectionName;
            TypeName = typeName;
            KeyColumnName = keyColumnName;
        }

        public Type KeyType => typeof(TKey);

        public Func<string, IEnumerable<TKey>, DbParameter> CreateParameter { get; }

        public string SchemaName { get; }

        public string ConnectionName { get; }

        public string TypeName { get; }

        public string KeyColumnName { get; }
    }
}
