using System.Linq.Expressions;
using AutoMapper;

namespace UiPath.TestManagementHub.Common.Extensions;

/// <summary>
/// Leaves a destination member out of a map.
/// </summary>
public static class MappingExpressionExtensions
{
    public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination, TMember>(
        this IMappingExpression<TSource, TDestination> map, Expression<Func<TDestination, TMember>> member)
        => map.ForMember(member, options => options.Ignore());
}
