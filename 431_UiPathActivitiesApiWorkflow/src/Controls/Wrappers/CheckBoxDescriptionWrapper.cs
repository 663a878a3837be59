/*
 * Holds a check box description in a serializable wrapper typed on bool. The constructor that
 * takes a description passes it to the input-control base wrapper.
 */
using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;
using UiPath.Studio.Api.Shared.Controls.Interfaces;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    [Serializable]
    public class CheckBoxDescriptionWrapper : InputControlDescriptionBaseWrapper<bool>, ICheckBoxDescription
    {
        public CheckBoxDescriptionWrapper()
        {
        }

        public CheckBoxDescriptionWrapper(CheckBoxDescription wrappedItem) : base(wrappedItem)
        {
        }
    }
}
