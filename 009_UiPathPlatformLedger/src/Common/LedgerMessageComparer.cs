/*
 * Treats two messages as equal when their entities share a LedgerId. Repeated reads of one row,
 * which carry different MessageIds, therefore collapse into one in sets and in Distinct.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Platform.Ledger.Common
{
    public class LedgerMessageComparer : IEqualityComparer<LedgerMessage>
    {
        public static readonly LedgerMessageComparer Instance = new();
        public bool Equals(LedgerMessage? x, LedgerMessage? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.Entity.LedgerId == y.Entity.LedgerId;
        }

        public int GetHashCode([DisallowNull] LedgerMessage message)
        {
            if (message is null) return 0;
            return message.Entity.LedgerId.GetHashCode();
        }
    }
}
