/*
 * Builds event names of the form "entityname.state" from an ILedgerEntity and a LedgerState, using
 * the four standard suffixes.
 */
using System;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Common
{
    public static class StandardEventNames
    {
        public const string Created = "created";
        public const string Updated = "updated";
        public const string Deleted = "deleted";
        public const string Custom = "custom";

        /// <summary>
        /// The entity name is lowercased and the state suffix appended. For example, an entity
        /// named "Robot" with LedgerState.Update gives "robot.updated".
        /// </summary>
        public static string ToEventName(this ILedgerEntity ledgerEntity, LedgerState state)
        {
            return ledgerEntity.GetEntityName().ToLower() + $".{state.GetDescription()}";
        }

        static string GetDescription(this Enum value)
        {
            // The suffix comes from this switch, not from the [Description] attributes. Aliases
            // such as Added or Modified share the values of Create and Update, so they map the
            // same way. Other enums and undefined values throw NotSupportedException.
            if (value is LedgerState ledgerState)
            {
                return ledgerState switch
                {
                    LedgerState.Unknown => Custom,
                    LedgerState.Create => Created,
                    LedgerState.Update => Updated,
                    LedgerState.Delete => Deleted,
                    _ => throw new NotSupportedException(),
                };
            }
            throw new NotSupportedException();
        }

    }
}
