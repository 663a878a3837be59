using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    /// <summary>
    /// Serializable text box wrapper holding a string value.
    /// </summary>
    [Serializable]
    public class TextBoxDescriptionWrapper : InputControlDescriptionBaseWrapper<string>
    {
        public TextBoxDescriptionWrapper()
        {
        }

        public TextBoxDescriptionWrapper(TextBoxDescription wrappedItem) : base(wrappedItem)
        {
        }
    }
}
