// Stand-in for the activities API package: the descriptions of the controls that edit a setting,
// the factory that builds them, and the interfaces of their serializable copies.
using System;
using System.Collections.Generic;
using UiPath.Studio.Api.Controls.Base;

namespace UiPath.Studio.Api.Controls.Base
{
    public abstract class ControlDescriptionBase
    {
        public bool IsReadOnly { get; set; }
    }

    public abstract class InputControlDescriptionBase<T> : ControlDescriptionBase
    {
        public T DefaultValue { get; set; }

        /// <summary>Returns an error message for an invalid value, null for a valid one.</summary>
        public Func<T, string> Validate { get; set; }

        public Func<T, string> GetDisplayValue { get; set; }
    }

    public abstract class ItemsControlDescriptionBase<T> : InputControlDescriptionBase<T>
    {
        public IReadOnlyList<T> Items { get; set; }
    }
}

namespace UiPath.Studio.Api.Controls
{
    public class ToggleDescription : InputControlDescriptionBase<bool>
    {
    }

    public class CheckBoxDescription : InputControlDescriptionBase<bool>
    {
    }

    public class TextBoxDescription : InputControlDescriptionBase<string>
    {
    }

    public class NumericBoxDescription<T> : InputControlDescriptionBase<T> where T : struct
    {
    }

    public class ComboBoxDescription : ItemsControlDescriptionBase<string>
    {
        public bool AllowMultipleSelection { get; set; }
    }

    public class RadioButtonGroupDescription : ItemsControlDescriptionBase<string>
    {
    }
}

namespace UiPath.Studio.Api.Shared.Controls
{
    using UiPath.Studio.Api.Controls;

    public class ControlsFactory
    {
        public ToggleDescription CreateToggle(bool defaultValue, Func<bool, string> getDisplayValue = null)
        {
            return new ToggleDescription { DefaultValue = defaultValue, GetDisplayValue = getDisplayValue };
        }

        public ComboBoxDescription CreateComboBox(IReadOnlyList<string> items, string defaultValue, Func<string, string> getDisplayValue = null)
        {
            return new ComboBoxDescription { Items = items, DefaultValue = defaultValue, GetDisplayValue = getDisplayValue };
        }

        public NumericBoxDescription<T> CreateNumericBox<T>(T defaultValue, Func<T, string> validate = null) where T : struct
        {
            return new NumericBoxDescription<T> { DefaultValue = defaultValue, Validate = validate };
        }

        public TextBoxDescription CreateTextBox(string defaultValue, Func<string, string> validate = null, bool isReadOnly = false)
        {
            return new TextBoxDescription { DefaultValue = defaultValue, Validate = validate, IsReadOnly = isReadOnly };
        }
    }
}

namespace UiPath.Studio.Api.Shared.Controls.Interfaces.Base
{
    public interface IControlDescriptionBase
    {
        bool IsReadOnly { get; }
    }
}

namespace UiPath.Studio.Api.Shared.Controls.Interfaces
{
    using UiPath.Studio.Api.Shared.Controls.Interfaces.Base;

    public interface ICheckBoxDescription : IControlDescriptionBase
    {
    }

    public interface IComboBoxDescription : IControlDescriptionBase
    {
        bool AllowMultipleSelection { get; }

        /// <summary>The selected values, split from the default on ValuesSeparator.</summary>
        string[] SelectedValues { get; }

        char ValuesSeparator { get; }
    }
}
