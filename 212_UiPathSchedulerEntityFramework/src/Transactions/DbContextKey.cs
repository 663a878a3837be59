/*
 * Identifies a DbContext by its connection string and its context type together. Value equality
 * lets two keys built from the same pair compare equal and give the same hash.
 */
using System;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public class DbContextKey : IEquatable<DbContextKey>
    {
        public DbContextKey(string connectionString, Type dbContextType)
        {
            ConnectionString = connectionString;
            DbContextType = dbContextType;
        }

        public string ConnectionString { get; }

        public Type DbContextType { get; }

        public bool Equals(DbContextKey other)
        {
            // Both parts must match: the same connection string with two different context types
            // gives unequal keys.
            return other != null
                && ConnectionString == other.ConnectionString
                && DbContextType == other.DbContextType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DbContextKey);
        }

        public override int GetHashCode()
        {
            // XOR combines the two hashes, so equal keys always produce equal hash codes.
            return ConnectionString.GetHashCode() ^ DbContextType.GetHashCode();
        }
    }
}
