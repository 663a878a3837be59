/*
 * Exception for ledger operations that are refused, carrying a LedgerInvalidOperationCode in
 * StatusCode; the constructors without a code leave StatusCode at the enum's default value.
 */
using System;

namespace UiPath.Platform.Ledger.Common;
public class LedgerInvalidOperation : Exception
{
    ///<summary>
    /// <see cref="LedgerInvalidOperationCode"/>
    ///</summary>
    public LedgerInvalidOperationCode StatusCode { get; set; }

    public LedgerInvalidOperation()
    {
    }

    public LedgerInvalidOperation(string message)
        : base(message)
    {
    }

    public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code) : base(message)
    {
        StatusCode = code;
    }

    /// <summary>
    /// string.Format fills the message's {0}, {1} placeholders from args before the base message is
    /// set, and a placeholder index past the end of args throws FormatException.
    /// </summary>
    public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code, params object[] args)
        : base(string.Format(message, args))
    {
        StatusCode = code;
    }

    public LedgerInvalidOperation(string message, LedgerInvalidOperationCode code, Exception innerException) : base(message, innerException)
    {
        StatusCode = code;
    }
}
