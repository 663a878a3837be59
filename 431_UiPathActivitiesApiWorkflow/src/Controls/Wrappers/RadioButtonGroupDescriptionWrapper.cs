using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    /// <summary>
    /// Serializable radio button group wrapper: one value picked from the items.
    /// </summary>
    [Serializable]
    public class RadioButtonGroupDescriptionWrapper : ItemsControlDescriptionBaseWrapper<string>
    {
        public RadioButtonGroupDescriptionWrapper()
        {
        }

        public RadioButtonGroupDescriptionWrapper(RadioButtonGroupDescription wrappedItem) : base(wrappedItem)
        {
        }
    }
}
