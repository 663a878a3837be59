using System;
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Shared;

namespace UiPath.Service.Impl
{
    /// <summary>
    /// Runs the studio agent of a studio master job through dotnet, started through the helper as the
    /// job's user; the agent gets the job id.
    /// </summary>
    public class StudioWebAgentProxy : ExecutorProxy
    {
        private readonly IProcessStartHelper _processStartHelper;

        public StudioWebAgentProxy(IProcessStartHelper processStartHelper, Guid id, IMessageDispatcher dispatcher)
            : base(dispatcher, id)
        {
            _processStartHelper = processStartHelper;
            Executable = "dotnet";
            Arguments = $"\"{FileHelpers.GetAppPath("UiPath.Studio.WebAgent.dll")}\" {id}";
        }

        public override Task Start() => StartThrough(_processStartHelper);
    }
}
