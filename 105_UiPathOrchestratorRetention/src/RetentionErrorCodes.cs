/*
 * String codes that separate unknown, transfer-phase and processing-phase retention failures.
 */
namespace UiPath.Orchestrator.Retention;

public static class RetentionErrorCodes
{
    public const string Unknown = "unknown";

    public const string TransferFailed = "transfer-failed";

    public const string ProcessingFailed = "processing-failed";
}
