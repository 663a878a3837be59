/*
 * AutoMapper helpers: one skips mapping when the object already fits the target type, and the
 * other maps and then lets the caller adjust the result.
 */
using AutoMapper;
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.Common.Mapping
{
    public static class MapperExtensions
    {
        public static T MapIfRequired<T>(this IMapper mapper, object t)
        {
            // A subtype of T counts as assignable and is returned as the same object, cast rather
            // than mapped.
            if (!typeof(T).IsAssignableFrom(t.GetType()))
            {
                return mapper.Map<T>(t);
            }

            return (T)t;
        }

        public static TDestination Map<TDestination>(this IMapper mapper, object source, Action<TDestination> update = null )
        {
            var result = mapper.Map<TDestination>(source);
            update?.Invoke(result);
            return result;
        }
    }
}
