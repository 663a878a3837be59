using Abp.Domain.Services;
using Abp.Localization;
using Castle.Core.Logging;
using UiPath.Core.Logging;

namespace UiPath.Core.Services
{
    /// <summary>
    /// Base domain service that exposes the logger as IUiPathLogger.
    /// </summary>
    public abstract class DomainServiceBase : DomainService
    {
        //Replace the interface and component by one that uses the entity logger
        public new IUiPathLogger Logger
        {
            // When the injected logger is not an IUiPathLogger, the container logger is resolved;
            // the result can still be null if that one is not one either.
            protected get
            {
                var logger = base.Logger as IUiPathLogger;

                return logger ?? Abp.Dependency.IocManager.Instance.IocContainer.Resolve<ILogger>() as IUiPathLogger;
            }
            set { base.Logger = value; }
        }
    }
}
