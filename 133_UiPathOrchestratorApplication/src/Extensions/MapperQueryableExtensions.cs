using System.Collections.Generic;
using System.Linq;
using AutoMapper;

namespace UiPath.Orchestrator.Application.Extensions
{
    /// <summary>
    /// Projections of a query through the application's mapper.
    /// </summary>
    public static class MapperQueryableExtensions
    {
        /// <summary>
        /// Projects the query to <typeparamref name="TDestination"/> with the mapper's configuration;
        /// the named navigation members are expanded.
        /// </summary>
        public static IQueryable<TDestination> ProjectTo<TDestination>(this IQueryable source, IMapper mapper, object parameters = null, params string[] membersToExpand)
        {
            return AutoMapper.QueryableExtensions.Extensions.ProjectTo<TDestination>(source, mapper.ConfigurationProvider, parameters as IDictionary<string, object>, membersToExpand ?? new string[0]);
        }
    }
}
