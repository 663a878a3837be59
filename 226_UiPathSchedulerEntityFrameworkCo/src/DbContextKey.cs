using System;
using Microsoft.EntityFrameworkCore;

namespace UiPath.Scheduler.EntityFrameworkCore;

/// <summary>
/// A <see cref="DbContext.GetService{TService}"/> cache key
/// </summary>
public class DbContextKey : IEquatable<DbContextKey>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="connectionString"></param>
    /// <param name="dbContextType"></param>
    public DbContextKey(string connectionString, Type dbContextType)
    {
        ConnectionString = connectionString;
        DbContextType = dbContextType;
    }

    /// <summary>
    /// The connection string
    /// </summary>
    public string ConnectionString { get; }

    /// <summary>
    /// The DbContext type
    /// </summary>
    public Type DbContextType { get; }

    /// <inheritdoc />
    public bool Equals(DbContextKey? other)
    {
        // Connection strings compare ordinally, so two strings that differ only in case or spacing
        // give separate keys and separate contexts.
        return other != null
            && ConnectionString == other.ConnectionString
            && DbContextType == other.DbContextType;
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        return Equals(obj as DbContextKey);
    }

    /// <inheritdoc />
    public override int GetHashCode()
        => ConnectionString.GetHashCode() ^ DbContextType.GetHashCode();
}
