/*
 * A Freezable that carries one object in its Data dependency property. Freezables inherit the
 * DataContext even inside resources, so XAML can bind through this object from places outside the
 * element tree.
 */
using System.Windows;

namespace UiPath.Agent.Views
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable calls this when it needs a new instance, for example when cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
