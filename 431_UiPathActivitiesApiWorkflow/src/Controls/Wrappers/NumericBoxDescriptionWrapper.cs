using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    /// <summary>
    /// Serializable numeric box wrapper; ControlWrapperSelector makes it through its constructor
    /// that takes the control.
    /// </summary>
    [Serializable]
    public class NumericBoxDescriptionWrapper<T> : InputControlDescriptionBaseWrapper<T> where T : struct
    {
        public NumericBoxDescriptionWrapper()
        {
        }

        public NumericBoxDescriptionWrapper(NumericBoxDescription<T> wrappedItem) : base(wrappedItem)
        {
        }
    }
}
