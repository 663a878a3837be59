/*
 * Contract with a single check of the Redis connection.
 */
namespace UiPath.Web.Communication
{
    public interface IRedisManager
    {
        void TestRedisConnection();
    }
}
