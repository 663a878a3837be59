/*
 * Contract for loading an assembly and calling one of its methods with JSON input, getting a
 * string back.
 */
namespace UiPath.OutOfProcessUi.ServerHost
{
    public interface IInvokeProcess
    {
        string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName,
            string methodName, string parameterJson);

    }
}
