/*
 * Picks the details template for the selected item. Screen and App nodes get their own templates,
 * and any other node type falls to the element template. Anything that is not a node, null
 * included, shows the empty template.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.Views
{
    public class DetailsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ApplicationDataTemplate { get; set; }
        public DataTemplate ElementDataTemplate { get; set; }
        public DataTemplate ScreenDataTemplate { get; set; }
        public DataTemplate EmptyDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CapturedObjectNode model)
            {
                if (model.Type == "Screen")
                {
                    return ScreenDataTemplate;
                }

                if (model.Type == "App")
                {
                    return ApplicationDataTemplate;
                }

                return ElementDataTemplate;
            }
            return EmptyDataTemplate;
        }
    }
}
