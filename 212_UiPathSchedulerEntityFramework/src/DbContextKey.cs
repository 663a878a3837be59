/*
 * Dictionary key that pairs a connection string with a DbContext type, so one unit of work keeps
 * one context per pair. Two keys are equal only when both parts match.
 */
using System;


namespace UiPath.Scheduler.EntityFramework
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
            // The != here compares references, because the class defines no operators, so a null
            // argument gives false.
            return other != null && ConnectionString == other.ConnectionString && DbContextType == other.DbContextType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DbContextKey);
        }

        public override int GetHashCode()
        {
            return ConnectionString.GetHashCode() ^ DbContextType.GetHashCode();
        }
    }
}
