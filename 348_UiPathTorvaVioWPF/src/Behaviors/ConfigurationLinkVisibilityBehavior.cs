/*
 * Keeps a configure button's visibility in step with a ModelItemCollection. While the
 * ContentControl is loaded, it listens to the collection's PropertyChanged event. On each change
 * it forces the button's Visibility binding to re-read its source, so the button updates even when
 * the binding's source does not signal the change itself. Subscribing follows Loaded and Unloaded,
 * so each add is paired with a remove.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Activities.Presentation.Model;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class ConfigurationLinkVisibilityBehavior : Behavior<ContentControl>
    {
        public static readonly DependencyProperty ItemsProperty =
           DependencyProperty.Register(
               "Items",
               typeof(ModelItemCollection),
               typeof(ConfigurationLinkVisibilityBehavior),
               new PropertyMetadata(null));

        public static readonly DependencyProperty ConfigureButtonProperty =
           DependencyProperty.Register(
               "ConfigureButton",
               typeof(Button),
               typeof(ConfigurationLinkVisibilityBehavior),
               new PropertyMetadata(null));

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
        }

        public ModelItemCollection Items
        {
            get => (ModelItemCollection)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public Button ConfigureButton
        {
            get => (Button)GetValue(ConfigureButtonProperty);
            set => SetValue(ConfigureButtonProperty, value);
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Items is read at load time; if it is null, nothing is subscribed.
            if (Items != null)
            {
                Items.PropertyChanged += OnItemsOnPropertyChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Items != null)
            {
                Items.PropertyChanged -= OnItemsOnPropertyChanged;
            }
        }

        private void OnItemsOnPropertyChanged(object s, PropertyChangedEventArgs a)
        {
            // UpdateTarget pushes the current source value into Visibility again; the
            // null-conditional skips a button that has no Visibility binding.
            ConfigureButton.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
        }
    }
}
