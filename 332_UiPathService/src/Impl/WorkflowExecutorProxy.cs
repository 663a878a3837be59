using System;
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Shared;

namespace UiPath.Service.Impl
{
    /// <summary>
    /// Runs a job's workflow in the executor that fits its framework, started through the helper as
    /// the job's user: the .NET executor through dotnet, the .NET Framework one for Legacy and
    /// NetFramework projects. The executor gets the job id and the project file.
    /// </summary>
    public class WorkflowExecutorProxy : ExecutorProxy
    {
        private readonly IProcessStartHelper _processStartHelper;

        public WorkflowExecutorProxy(IProcessStartHelper processStartHelper, Guid id, TargetFramework targetFramework, string projectFileName, IMessageDispatcher dispatcher)
            : base(dispatcher, id)
        {
            _processStartHelper = processStartHelper;
            if (targetFramework is TargetFramework.Legacy or TargetFramework.NetFramework)
            {
                Executable = FileHelpers.GetAppPath("UiPath.Executor.exe");
                Arguments = $"{id} \"{projectFileName}\"";
            }
            else
            {
                Executable = "dotnet";
                Arguments = $"\"{FileHelpers.GetAppPath("UiPath.Executor.NetCore.dll")}\" {id} \"{projectFileName}\" --additionalprobingpath \"{NuGet.InstallPackageCommand.DefaultPackagesFolder}\"";
            }
        }

        public override Task Start() => StartThrough(_processStartHelper);
    }
}
