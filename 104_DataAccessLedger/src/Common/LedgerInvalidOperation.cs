/*
 * An exception that carries a LedgerInvalidOperationCode, which defaults to ComponentDisabled when
 * a constructor taking a message gets no code.
 */
namespace DataAccess.Ledger.Common
{
    using System;
    public class LedgerInvalidOperation : Exception
    {
        public LedgerInvalidOperationCode StatusCode { get; set; }
        /// <summary>
        /// Leaves StatusCode at the enum's default value rather than ComponentDisabled.
        /// </summary>
        public LedgerInvalidOperation() : base() { }
        public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code = LedgerInvalidOperationCode.ComponentDisabled) : base(message)
        {
            StatusCode = code;
        }

        /// <summary>
        /// The message is a format string filled from args by string.Format.
        /// </summary>
        public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code = LedgerInvalidOperationCode.ComponentDisabled, params object[] args) : base(string.Format(message, args))
        {
            StatusCode = code;
        }
        public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code = LedgerInvalidOperationCode.ComponentDisabled, Exception innerException = null) : base(message, innerException)
        {
            StatusCode = code;
        }
    }
}
