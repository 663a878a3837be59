/*
 * Starts UiPath.Executor.NetCore.dll through dotnet, with the whole command line built in the
 * constructor, shaped like "<path from GetAppPath>" <id> <trace level> _ _ --additionalprobingpath
 * "<packages folder>".
 */
using System;
using UiPath.Service.Settings;

namespace UiPath.Service.Core
{
    public class CoreWfExecutorProxy : Service.Impl.ExecutorProxy
    {
        public CoreWfExecutorProxy(Settings.IRobotSettings settings, IMessageDispatcher dispatcher, Guid id)
            : base(dispatcher, id)
        {
            Executable = "dotnet";
            Arguments = string.Format("\"{0}\" {1} {2} _ _ --additionalprobingpath \"{3}\"", UiPath.Shared.FileHelpers.GetAppPath("UiPath.Executor.NetCore.dll"), id, settings.GetInternalTraceLevel(), NuGet.InstallPackageCommand.DefaultPackagesFolder);
        }
    }
}
