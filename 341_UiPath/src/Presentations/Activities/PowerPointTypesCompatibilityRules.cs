/*
 * Decides whether a requested type can hold an IPresentationQuickHandle, and treats a null request
 * as compatible. For example, object passes and string fails.
 */
using System;

namespace UiPath.Presentations.Activities
{
    public static class PowerPointTypesCompatibilityRules
    {
        public static bool IsTypeCompatibleWithPowerPoint(Type requestedType)
        {
            return PowerPointTypesCompatibilityRules.AreTypesCompatible(requestedType, typeof(IPresentationQuickHandle));
        }

        public static bool AreTypesCompatible(Type requestedType, Type proposedType)
        {
            if (requestedType == null)
                return true;

            return requestedType.IsAssignableFrom(proposedType);
        }
    }
}
