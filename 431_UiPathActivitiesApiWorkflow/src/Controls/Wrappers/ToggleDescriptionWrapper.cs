using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    /// <summary>
    /// Serializable toggle wrapper holding a bool value.
    /// </summary>
    [Serializable]
    public class ToggleDescriptionWrapper : InputControlDescriptionBaseWrapper<bool>
    {
        public ToggleDescriptionWrapper()
        {
        }

        public ToggleDescriptionWrapper(ToggleDescription wrappedItem) : base(wrappedItem)
        {
        }
    }
}
