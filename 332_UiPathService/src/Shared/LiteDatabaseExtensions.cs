using LiteDB;

namespace UiPath.Shared
{
    /// <summary>
    /// A single named value kept in its own collection of the database.
    /// </summary>
    public static class LiteDatabaseExtensions
    {
        private const int ValueId = 1;

        public static T GetSingleValueOrDefault<T>(this LiteDatabase database, string name)
        {
            var document = database.GetCollection(name).FindById(ValueId);
            return document == null ? default : (T)database.Mapper.Deserialize(typeof(T), document["Value"]);
        }

        public static void SetSingleValue<T>(this LiteDatabase database, string name, T value)
        {
            database.GetCollection(name).Upsert(new BsonDocument { ["_id"] = ValueId, ["Value"] = database.Mapper.Serialize(typeof(T), value) });
        }
    }
}
