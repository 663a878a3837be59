/*
 * Extension methods that attach a string-to-object dictionary of custom initialisation values to
 * any object, using XAML attachable property storage. They can read the dictionary back, or read
 * it and remove it in one step.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xaml;

namespace UiPath.Shared.Activities.AttachedProperties
{
    public static class AutopilotCustomInit
    {
        /// <summary>
        /// The key under which the dictionary is stored on each instance, declared on this type
        /// with the member name CustomInit.
        /// </summary>
        public static readonly AttachableMemberIdentifier AutopilotCustomInitProperty =
            new AttachableMemberIdentifier(typeof(AutopilotCustomInit), "CustomInit");

        public static readonly string AutopilotCustomInitPropertyName = "AutopilotCustomInit";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetCustomInit(this object instance, IDictionary<string, object> customInit)
        {
            AttachablePropertyServices.SetProperty(instance, AutopilotCustomInitProperty, customInit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IDictionary<string, object> ConsumeCustomInit(this Activity instance)
        {
            var customInit = GetCustomInit(instance);
            AttachablePropertyServices.RemoveProperty(instance, AutopilotCustomInitProperty);

            return customInit;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IDictionary<string, object> GetCustomInit(this object instance)
        {
            // Returns null when no dictionary is attached to the instance.
            return AttachablePropertyServices.TryGetProperty<IDictionary<string, object>>(instance, AutopilotCustomInitProperty, out var customInit)
                ? customInit
                : null;
        }
    }
}
