namespace UiPath.OutOfProcessUi.Common.Interface
{
    public interface IUiStarter
    {
        string InvokeMethodOutOfProcess(string assemblyPath, string fullyQualifiedClassName, string methodName, string parameterJson);
    }
}
