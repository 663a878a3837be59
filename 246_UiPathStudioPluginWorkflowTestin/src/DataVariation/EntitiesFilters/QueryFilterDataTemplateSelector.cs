/*
 * Chooses the XAML template for a filter entry by its exact view model type. The template is
 * looked up by key from the resources reachable from the container. Any other item gets no
 * template.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;


[ExcludeFromCodeCoverage]
public class QueryFilterDataTemplateSelector : DataTemplateSelector
{
    private const string SimpleQueryFilterTemplate = nameof(SimpleQueryFilterTemplate);
    private const string GroupQueryFilterTemplate = nameof(GroupQueryFilterTemplate);

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        var uiElement = container as FrameworkElement;

        if (item is not IQueryFilterViewModel filter) return null;

        // The match is on the exact type, so a subclass of either view model gets null.
        // FindResource searches up the element tree and then application resources, and throws if
        // the key is missing.
        if (filter.GetType() == typeof(SimpleQueryFilterViewModel))
        {
            return uiElement.FindResource(SimpleQueryFilterTemplate) as DataTemplate;
        }
        if (filter.GetType() == typeof(GroupQueryViewModel))
        {
            return uiElement.FindResource(GroupQueryFilterTemplate) as DataTemplate;
        }

        return null;
    }
}
