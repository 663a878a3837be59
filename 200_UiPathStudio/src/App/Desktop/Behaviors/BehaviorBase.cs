using System.Windows;

namespace UiPath.Studio.App.Desktop.Behaviors
{
    /// <summary>
    /// Base of the studio's behaviours: attached to an element, the behaviour starts once the element
    /// is loaded (Initialize) and stops when it is unloaded or detached (Clear).
    /// </summary>
    public abstract class BehaviorBase<T> : DependencyObject where T : FrameworkElement
    {
        private bool _isInitialized;

        public T AssociatedObject { get; private set; }

        public void Attach(T element)
        {
            Detach();
            AssociatedObject = element;
            element.Loaded += OnLoaded;
            element.Unloaded += OnUnloaded;
            OnAttached();
            if (element.IsLoaded)
            {
                OnLoaded(element, null);
            }
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnUnloaded(AssociatedObject, null);
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>
        /// Runs once the element is set, before it is loaded.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called on detaching, while <see cref="AssociatedObject"/> is still the element.</summary>
        protected virtual void OnDetaching()
        {
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Clear()
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                Initialize();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_isInitialized)
            {
                _isInitialized = false;
                Clear();
            }
        }
    }
}
