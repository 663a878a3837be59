/*
 * Five audit log severity levels, with implicit values running from 0 (INFO) to 4 (FATAL).
 */
namespace UiPath.DU.AiFabricClient
{
    public enum AuditLogSeverity
    {
        INFO,
        SUCCESS,
        WARN,
        ERROR,
        FATAL
    }
}
