/*
 * Contract for running a named method from an assembly file, returning a string result.
 */
namespace UiPath.OutOfProcessUi.Host.WCF
{
    public interface IInvokeProcess
    {
        string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson);
    }
}
