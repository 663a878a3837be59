/*
 * Maps a control description from the Studio API to its serializable wrapper. Known concrete types
 * are matched by pattern cases. Generic numeric box descriptions are built by reflection, which
 * rebuilds the wrapper type from the control's own generic arguments. A control that matches
 * neither path gives null.
 */
using System;
using UiPath.Studio.Api.Controls;
using UiPath.Studio.Api.Controls.Base;
using UiPath.Studio.Api.Shared.Controls.Interfaces.Base;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers
{
    public class ControlWrapperSelector
    {
        public IControlDescriptionBase Wrap(ControlDescriptionBase control)
        {
            // Cases are tested top to bottom, so a control that fits several patterns gets the
            // wrapper of the first one.
            switch (control)
            {
                case ToggleDescription toggleDescription:
                    return new ToggleDescriptionWrapper(toggleDescription);

                case CheckBoxDescription checkBoxDescription:
                    return new CheckBoxDescriptionWrapper(checkBoxDescription);

                case TextBoxDescription textBoxDescription:
                    return new TextBoxDescriptionWrapper(textBoxDescription);

                case RadioButtonGroupDescription radioDescription:
                    return new RadioButtonGroupDescriptionWrapper(radioDescription);

                case ComboBoxDescription comboBoxDescription:
                    return new ComboBoxDescriptionWrapper(comboBoxDescription);

                default:
                    {
                        // Generic numeric boxes cannot be named in a case without fixing T, so
                        // they are matched at run time by their type definition.
                        if (control.GetType().IsGenericType
                            && TryCreateGenericWrapper(control, typeof(NumericBoxDescription<>), typeof(NumericBoxDescriptionWrapper<>), out var wrapper))
                        {
                            return wrapper;
                        }

                        break;
                    }
            }

            // Unrecognised control types end here, and callers receive a null wrapper.
            return null;
        }

        /// <summary>
        /// Returns true and a wrapper only when the control's type is the closed form of
        /// apiTypeDefinition, or a subclass of it, built from the control's own generic arguments.
        /// </summary>
        private bool TryCreateGenericWrapper(ControlDescriptionBase control,
                                             Type apiTypeDefinition,
                                             Type wrapperTypeDefinition,
                                             out IControlDescriptionBase wrapper)
        {
            wrapper = null;

            var type = control.GetType();

            try
            {
                Type[] genericArguments = type.GetGenericArguments();

                // For a NumericBoxDescription<int> the arguments are [int], so apiType is
                // NumericBoxDescription<int>. The wrapper created is then
                // NumericBoxDescriptionWrapper<int>, with the control passed to its constructor.
                Type apiType = apiTypeDefinition.MakeGenericType(genericArguments);

                if (type == apiType
                    || type.IsSubclassOf(apiType))
                {
                    if (wrapperTypeDefinition.IsGenericType)
                    {
                        var tWrapper = wrapperTypeDefinition.MakeGenericType(genericArguments);

                        wrapper = (IControlDescriptionBase)Activator.CreateInstance(tWrapper, control);
                    }
                    else
                    {
                        wrapper = (IControlDescriptionBase)Activator.CreateInstance(wrapperTypeDefinition, control);
                    }

                    return true;
                }
            }
            catch
            {
                // Thrown if the generic type can't be created
            }

            return false;
        }
    }
}
