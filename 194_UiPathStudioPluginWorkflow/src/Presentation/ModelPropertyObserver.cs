using System;
using UiPath.Studio.App.Dispose;
using System.Linq;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    /// <summary>
    /// Observes model property changes while handling parent model changes
    /// Parent model changes are useful in situations where a ModelItem can become a Value property of another ModelItem and then you want to be informed about changes done on the new child ModelItem
    /// </summary>
    internal sealed class ModelPropertyObserver : IDisposable
    {
        private readonly ModelItem _modelItem;
        private readonly IModelChangeSubscribeService _propertyChangedObserver;
        private readonly string _propertyName;
        /// <summary>
        /// Set while a scope from Suspend is open, so change callbacks are dropped instead of
        /// raising the event.
        /// </summary>
        private bool _isSuspended;
        /// <summary>
        /// Kept so that Dispose removes callbacks from the same item they were added to, even if
        /// the property's parent changes later.
        /// </summary>
        private ModelItem _propertyParentModelItem;

        public ModelPropertyObserver(ModelItem modelItem, string propertyName, IModelChangeSubscribeService propertyChangedObserver)
        {
            _modelItem = modelItem;
            _propertyName = propertyName;
            _propertyChangedObserver = propertyChangedObserver;
            SubscribeToParentChanges();
        }

        public event EventHandler OnPropertyValueChanged;

        public void Dispose()
        {
            UnsubscribeFromParentChanges();
        }

        /// <summary>
        /// Suspensions do not nest: disposing any returned scope clears the flag, even if another
        /// scope is still open.
        /// </summary>
        public IDisposable Suspend()
        {
            _isSuspended = true;
            return new DisposableAction(() => _isSuspended = false);
        }

        private void HandleChildModelChanged(ModelChangeInfo changeInfo)
        {
            if (_isSuspended)
            {
                return;
            }

            // We only observe expression text changes
            if (changeInfo.ModelChangeType != ModelChangeType.PropertyChanged || changeInfo.PropertyName != "ExpressionText")
            {
                return;
            }

            // Sometimes, when replacing the Value property, we get callbacks from the model as replaced model items hold on to the old Value & it's child ModelItems
            if (changeInfo.Subject?.Parent != _modelItem.Properties[_propertyName]?.Value)
            {
                return;
            }

            OnPropertyValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SubscribeToParentChanges()
        {
            // If the property is missing or has no parent, nothing is subscribed and the event
            // never fires.
            _propertyParentModelItem = _modelItem.Properties[_propertyName]?.Parent;
            if (_propertyParentModelItem != null)
            {
                _propertyChangedObserver?.AddChildModelChangeCallaback(_propertyParentModelItem, HandleChildModelChanged);
            }
        }

        private void UnsubscribeFromParentChanges()
        {
            if (_propertyParentModelItem != null)
            {
                // Only this observer's callback is removed; other observers of the same parent item
                // keep theirs.
                _propertyChangedObserver?.RemoveChildModelChangeCallback(_propertyParentModelItem, HandleChildModelChanged);
                // Cleared so that a second Dispose does nothing.
                _propertyParentModelItem = null;
            }
        }
    }
}
