/*
 * Kinds of audited action; Unknown is first and is therefore the default value 0.
 */
namespace UiPath.Core.Enums
{
    public enum AuditAction
    {
        Unknown,
        Create,
        Update,
        Delete,
        StartJob,
        StopJob,
        Associate,
        Upload,
        ChangeStatus,
        Import,
        ChangePassword,
        Register
    }
}
