/*
 * Holds a combo box description in a serializable wrapper, copying its multiple-selection flag and
 * splitting its default value into the selected values.
 */
using System;
using UiPath.Activities.Api.Workflow.Controls.Wrappers.Base;
using UiPath.Studio.Api.Controls;
using UiPath.Studio.Api.Shared.Controls.Interfaces;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    [Serializable]
    public class ComboBoxDescriptionWrapper : ItemsControlDescriptionBaseWrapper<string>, IComboBoxDescription
    {
        public ComboBoxDescriptionWrapper()
        {
        }

        public ComboBoxDescriptionWrapper(ComboBoxDescription wrappedItem) : base(wrappedItem)
        {
            AllowMultipleSelection = wrappedItem.AllowMultipleSelection;
            // A default of "a|b" becomes ["a", "b"]. A null default leaves SelectedValues null.
            SelectedValues = wrappedItem.DefaultValue?.Split(ValuesSeparator);
        }

        public bool AllowMultipleSelection { get; set; }

        public string[] SelectedValues { get; set; }

        /// <summary>
        /// The settings factory joins default values with this same '|' character, so this split
        /// reverses that join.
        /// </summary>
        public char ValuesSeparator => '|';
    }
}
