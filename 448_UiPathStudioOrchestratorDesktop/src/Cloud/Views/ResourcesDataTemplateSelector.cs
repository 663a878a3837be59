/*
 * Chooses a WPF data template per tree item: leaf view models use LeafTemplate when they have
 * Details text and LeafWithoutDetailsTemplate when Details is null or empty, while every other
 * item, including null, gets NodeTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    public sealed class ResourcesDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NodeTemplate { get; set; }

        public DataTemplate LeafTemplate { get; set; }

        public DataTemplate LeafWithoutDetailsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ITreeLeafViewModel leaf)
            {
                return string.IsNullOrEmpty(leaf.Details) ? LeafWithoutDetailsTemplate : LeafTemplate;
            }

            return NodeTemplate;
        }
    }
}
