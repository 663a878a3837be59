/*
 * Stores, reads and removes a dictionary attached to any object under one attachable member
 * identifier. ConsumeCustomInit reads the dictionary and then detaches it, so a second consume on
 * the same activity returns null.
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
        /// The identifier under which all three methods store and look up the attached dictionary.
        /// </summary>
        public static readonly AttachableMemberIdentifier AutopilotCustomInitProperty = new(typeof(AutopilotCustomInit), "CustomInit");
        public static readonly string AutopilotCustomInitPropertyName = "AutopilotCustomInit";

        /// <remarks>
        /// This is meant for internal use only.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetCustomInit(this object instance, IDictionary<string, object> customInit)
        {
            AttachablePropertyServices.SetProperty(instance, AutopilotCustomInitProperty, customInit);
        }

        /// <remarks>
        /// This is meant for internal use only.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IDictionary<string, object> ConsumeCustomInit(this Activity instance)
        {
            // Reads before removing, so the caller gets the dictionary even though it is detached
            // from the activity.
            var value = instance.GetCustomInit();
            AttachablePropertyServices.RemoveProperty(instance, AutopilotCustomInitProperty);
            return value;
        }

        /// <remarks>
        /// This is meant for internal use only.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IDictionary<string, object> GetCustomInit(this object instance)
        {
            // Returns null when nothing is attached, rather than throwing.
            return AttachablePropertyServices.TryGetProperty(instance, AutopilotCustomInitProperty, out IDictionary<string, object> customInit)
                ? customInit
                : null;
        }
    }
}
