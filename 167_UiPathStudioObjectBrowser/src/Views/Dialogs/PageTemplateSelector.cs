/*
 * Chooses a page's data template from the runtime type of its view model. Each of five edit view
 * model types maps to its own template property, which is set from outside. Any other item,
 * including null, gets null.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views.Dialogs
{
    class PageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AddOrEditAppTemplate { get; set; }

        public DataTemplate AddOrEditAppVersionTemplate { get; set; }

        public DataTemplate AddOrEditAppAndVersionTemplate { get; set; }

        public DataTemplate AddOrEditScreenTemplate { get; set; }

        public DataTemplate AddOrEditElementTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The first matching check wins, so a subclass of an earlier-checked type gets that
            // earlier template.
            if (item is EditAppViewModel)
            {
                return this.AddOrEditAppTemplate;
            }

            if (item is EditAppVersionViewModel)
            {
                return this.AddOrEditAppVersionTemplate;
            }

            if (item is EditAppAndVersionViewModel)
            {
                return this.AddOrEditAppAndVersionTemplate;
            }

            if (item is EditScreenViewModel)
            {
                return this.AddOrEditScreenTemplate;
            }

            if (item is EditElementViewModel)
            {
                return this.AddOrEditElementTemplate;
            }

            // Returning null lets WPF fall back to its default presentation of the item.
            return null;
        }
    }
}
