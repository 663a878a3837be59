/*
 * WCF service contract for invoking a named method in another process, with JSON parameters.
 */
using System.ServiceModel;

namespace UiPath.OutOfProcessUi.Common.Interface
{
    [ServiceContract]
    public interface IUiStarter
    {
        [OperationContract]
        string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson);
    }
}
