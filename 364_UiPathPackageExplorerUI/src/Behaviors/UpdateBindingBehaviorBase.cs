/*
 * Finds a dependency property from its name once the behavior is attached, and lets subclasses
 * push that property's current value back to its binding source. The name is stored at
 * construction, turned into a DependencyProperty in OnAttached, and UpdateBinding later uses it.
 */
using System.Reflection;
using System.Windows;
using UiPath.Studio.App.Desktop.Behaviors;

namespace UiPath.PackageExplorer.UI.Behaviors
{
    public class UpdateBindingBehaviorBase<T> : BehaviorBase<T> where T : FrameworkElement
    {
        public UpdateBindingBehaviorBase(string dependencyPropertyName)
        {
            this.DependencyPropertyName = dependencyPropertyName;
        }

        protected string DependencyPropertyName { get; }

        protected DependencyProperty DependencyProperty { get; private set; }


        protected override void OnAttached()
        {
            base.OnAttached();

            // Runs after base.OnAttached so that the lookup uses the type of the element the
            // behavior was attached to.
            this.DependencyProperty = this.GetPropertyByName(this.DependencyPropertyName);
        }

        protected virtual void UpdateBinding()
        {
            var binding = this.AssociatedObject.GetBindingExpression(this.DependencyProperty);
            // An element whose property has no binding gives a null expression, and then the
            // update is skipped.
            binding?.UpdateSource();
        }

        private DependencyProperty GetPropertyByName(string name)
        {
            // Uses the WPF naming convention, so the name "Text" reads the public static field
            // TextProperty; FlattenHierarchy also finds such fields on base classes. A missing
            // field, or a field that is not a DependencyProperty, gives null.
            var fieldInfo = this.AssociatedObject.GetType().GetField($"{name}Property",
                BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public);
            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(null) as DependencyProperty;
            }
            return null;
        }
    }
}
