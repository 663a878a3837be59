using Abp.Application.Services;
using AutoMapper;
using UiPath.Orchestrator.Core.Logging;

namespace UiPath.Orchestrator.Application
{
    /// <summary>
    /// Base of the application services: the server's logger, which the host's logging facility
    /// sets, and the object mapper built from every module's mapping configurators (both set by
    /// property injection).
    /// </summary>
    public abstract class UiPathAppServiceBase : ApplicationService
    {
        public new IUiPathLogger Logger { get; set; }

        public IMapper Mapper { get; set; }
    }
}
