/*
 * Entry point for running a runner type in isolation; it forwards the argument and assembly paths
 * unchanged to RunInIsolationNet6.Run and returns that task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils;


namespace UiPath.Studio.Tests.Common.IsolationUtils
{
    public static class RunInIsolationManager
    {
        public static Task<TRes> Run<TRunner, TArg, TRes>(TArg arg, IReadOnlyCollection<string> assemblies) 
            where TRunner : IRunInIsolation<TArg, TRes>
        {
            return RunInIsolationNet6.Run<TRunner, TArg, TRes>(arg, assemblies);
        }
    }
}
