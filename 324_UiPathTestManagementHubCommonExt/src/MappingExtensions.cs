/*
 * Adds a fluent AutoMapper shortcut that marks one destination member as ignored and returns the
 * same mapping expression, so calls can be chained.
 */
namespace UiPath.TestManagementHub.Common.Extensions;

using System;
using AutoMapper;
using System.Linq.Expressions;

public static class MappingExtensions
{
    public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination>(this IMappingExpression<TSource, TDestination> map, Expression<Func<TDestination, object>> selector)
    {
        map.ForMember(selector, config => config.Ignore());
        return map;
    }
}
