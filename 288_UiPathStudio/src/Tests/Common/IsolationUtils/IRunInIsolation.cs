/*
 * Contracts for code run in an isolated host: an untyped binary-value entry point and a typed one.
 */
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Tests.Common.IsolationUtils
{
    public interface IRunInIsolation
    {
        BinaryValue Run(BinaryValue arg);
    }
    
    public interface IRunInIsolation<TArg, TRes> : IRunInIsolation
    {
        TRes Run(TArg arg);
    }
}
