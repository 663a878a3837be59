namespace UiPath.Scheduler.Core.DataAccess;

/// <summary>
/// An <see cref="ISqlConnectionStringResolver"/> that returns a specific, static connection string.
/// </summary>
public class StaticSqlConnectionStringResolver : ISqlConnectionStringResolver
{
    /// <summary>
    /// Always returns the same string, whatever context the resolver is used in.
    /// </summary>
    private readonly string _connectionString;

    /// <summary>
    /// Initializes a new instance of the <see cref="StaticSqlConnectionStringResolver"/> class.
    /// </summary>
    /// <param name="connectionString">The static connection string to be returned.</param>
    public StaticSqlConnectionStringResolver(string connectionString)
    {
        _connectionString = connectionString;
    }

    /// <summary>
    /// Gets the connection string that was provided in the constructor.
    /// </summary>
    /// <returns>The static connection string.</returns>
    public string GetConnectionString() => _connectionString;
}
