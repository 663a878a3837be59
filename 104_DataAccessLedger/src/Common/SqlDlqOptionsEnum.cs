/*
 * Four options, with None as the zero, default value.
 */
namespace DataAccess.Ledger.Common
{
    public enum SqlDlqOptionsEnum
    {
        None,
        Retries,
        Time,
        TimeOrRetries
    }
}
