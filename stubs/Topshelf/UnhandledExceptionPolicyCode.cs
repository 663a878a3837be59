// Stand-in for the Topshelf service-hosting library: the policy an installed service follows on an
// unhandled exception.
namespace Topshelf.Runtime
{
    public enum UnhandledExceptionPolicyCode
    {
        LogErrorAndStopService = 0,
        LogErrorOnly = 1,
    }
}
