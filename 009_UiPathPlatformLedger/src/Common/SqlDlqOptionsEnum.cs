/*
 * Dead-letter queue options, named none, retries, time, and time or retries.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum SqlDlqOptionsEnum
    {
        None,
        Retries,
        Time,
        TimeOrRetries
    }
}
