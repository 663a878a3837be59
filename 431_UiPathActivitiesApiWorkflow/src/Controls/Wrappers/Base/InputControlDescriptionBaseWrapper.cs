using System;
using UiPath.Studio.Api.Controls.Base;
using UiPath.Studio.Api.Shared.Controls.Interfaces.Base;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers.Base
{
    /// <summary>
    /// Serializable copy of a control that edits one value of type T.
    /// </summary>
    [Serializable]
    public class InputControlDescriptionBaseWrapper<T> : IControlDescriptionBase
    {
        public InputControlDescriptionBaseWrapper()
        {
        }

        public InputControlDescriptionBaseWrapper(InputControlDescriptionBase<T> wrappedItem)
        {
            IsReadOnly = wrappedItem.IsReadOnly;
            DefaultValue = wrappedItem.DefaultValue;
        }

        public bool IsReadOnly { get; set; }

        public T DefaultValue { get; set; }
    }
}
