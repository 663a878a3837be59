using Abp.Dependency;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class IocResolverOptionsExtensions
    {
        /// <summary>
        /// The options object that the host registered as <c>IOptions&lt;T&gt;</c>.
        /// </summary>
        public static T Options<T>(this IIocResolver iocResolver)
            where T : class
            => iocResolver.Resolve<IOptions<T>>().Value;
    }
}
