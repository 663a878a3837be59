using System;

namespace UiPath.Studio.Contracts
{
    public static class ServiceResolverExtensions
    {
        /// <summary>The registered service; the type's default (null) when the container cannot give one.</summary>
        public static T TryResolveType<T>(this IServiceResolver resolver)
        {
            try
            {
                return resolver.ResolveType<T>();
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
