/*
 * Describes a filter's declared type: whether it is an argument type and, for InArgument<T>, the
 * inner type T. InArgument<int> gives int, while other types, including OutArgument<int>, keep
 * string.
 */
using System;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    public sealed class FilterTypeInformation
    {
        public Type ArgumentInnerType { get; } = typeof(string);

        public FilterTypeInformation(Type filterType)
        {
            FilterType = filterType;
            IsArgumentType = ArgumentHelper.IsArgumentType(filterType);
            if (IsArgumentType && typeof(InArgument).IsAssignableFrom(filterType) &&
                filterType.IsGenericType && filterType.GetGenericTypeDefinition() == typeof(InArgument<>))
            {
                ArgumentInnerType = filterType.GetGenericArguments()[0];
            }
        }

        public Type FilterType { get; }
        public bool IsArgumentType { get; }
    }
}
