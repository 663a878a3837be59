using System;

namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// An entity can't be turned into its ledger message.
    /// </summary>
    public class LedgerException : Exception
    {
        public LedgerException(string message) : base(message)
        {
        }
    }
}
