/*
 * Picks the data template for a resources tree item. Leaves with details use LeafTemplate, leaves
 * with null or empty Details use LeafWithoutDetailsTemplate, and every other item, nodes included,
 * uses NodeTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Orchestrator.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    public class ResourcesDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NodeTemplate { get; set; }

        public DataTemplate LeafTemplate { get; set; }

        public DataTemplate LeafWithoutDetailsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ITreeLeafViewModel leaf)
            {
                // An empty string counts the same as null, so a leaf whose Details is "" gets the
                // template without details.
                if (string.IsNullOrEmpty(leaf.Details))
                {
                    return LeafWithoutDetailsTemplate;
                }
                return LeafTemplate;
            }

            return NodeTemplate;
        }
    }
}
