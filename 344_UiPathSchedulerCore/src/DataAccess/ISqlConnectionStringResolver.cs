/*
 * Supplies the connection string used for database access.
 */
namespace UiPath.Scheduler.Core.DataAccess
{
    public interface ISqlConnectionStringResolver
    {
        string GetConnectionString();
    }
}
