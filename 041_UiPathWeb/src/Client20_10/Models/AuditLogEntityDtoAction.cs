/*
 * Converts the audit log entity action enum to its text form and back. StringEnumConverter on the
 * enum makes Json.NET emit member names, and the internal extension class repeats that name
 * mapping by hand. The nullable ToSerializedValue returns null for null and otherwise calls the
 * non-nullable one, whose switch returns each member's name. ParseAuditLogEntityDtoAction switches
 * on the name to return the member. Every declared member appears in both switches, so serializing
 * and then parsing gives the starting value back, and input that neither switch knows returns
 * null.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for AuditLogEntityDtoAction.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum AuditLogEntityDtoAction
    {
        /// <summary>
        /// Values run explicitly from 0 to 34 with no gaps. Unknown takes 0, so it is also what
        /// default(AuditLogEntityDtoAction) holds.
        /// </summary>
        Unknown = 0,
        Create = 1,
        Update = 2,
        Delete = 3,
        StartJob = 4,
        StopJob = 5,
        Associate = 6,
        Upload = 7,
        ChangeStatus = 8,
        Import = 9,
        ChangePassword = 10,
        Register = 11,
        Toggle = 12,
        ResetPassword = 13,
        PasswordResetAttempt = 14,
        Download = 15,
        Acknowledge = 16,
        Activate = 17,
        Assign = 18,
        BulkUpload = 19,
        UpdateFeature = 20,
        ResumeJob = 21,
        Start = 22,
        End = 23,
        Skip = 24,
        Unassign = 25,
        Deactivate = 26,
        CreateBlobFileSas = 27,
        DeleteBlobFile = 28,
        Move = 29,
        Set = 30,
        StartDelete = 31,
        ExploreStart = 32,
        ExploreEnd = 33,
        /// <summary>
        /// Save (34) is the highest value. Any member added later must gain a case in both switches
        /// below, or it serializes to null and its name parses to null.
        /// </summary>
        Save = 34
    }
    /// <summary>
    /// Only code in this assembly can call these internal extension methods. They keep no state, so
    /// calls may come in any order.
    /// </summary>
    internal static class AuditLogEntityDtoActionEnumExtension
    {
        internal static string ToSerializedValue(this AuditLogEntityDtoAction? value)
        {
            // Null in gives null out; a value such as Move calls the overload below and gives
            // "Move".
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// For all 35 declared members the result is a non-null name; null comes back only from the
        /// fall-through at the end.
        /// </summary>
        internal static string ToSerializedValue(this AuditLogEntityDtoAction value)
        {
            // The switch maps each member to exactly one name; for example, ResetPassword (value
            // 13) returns "ResetPassword".
            switch( value )
            {
                case AuditLogEntityDtoAction.Unknown:
                    return "Unknown";
                case AuditLogEntityDtoAction.Create:
                    return "Create";
                case AuditLogEntityDtoAction.Update:
                    return "Update";
                case AuditLogEntityDtoAction.Delete:
                    return "Delete";
                // StartJob (4) and Start (22) are separate members with separate strings, so
                // neither text parses to the other. The same holds for StopJob and End.
                case AuditLogEntityDtoAction.StartJob:
                    return "StartJob";
                case AuditLogEntityDtoAction.StopJob:
                    return "StopJob";
                case AuditLogEntityDtoAction.Associate:
                    return "Associate";
                case AuditLogEntityDtoAction.Upload:
                    return "Upload";
                case AuditLogEntityDtoAction.ChangeStatus:
                    return "ChangeStatus";
                case AuditLogEntityDtoAction.Import:
                    return "Import";
                case AuditLogEntityDtoAction.ChangePassword:
                    return "ChangePassword";
                case AuditLogEntityDtoAction.Register:
                    return "Register";
                case AuditLogEntityDtoAction.Toggle:
                    return "Toggle";
                case AuditLogEntityDtoAction.ResetPassword:
                    return "ResetPassword";
                case AuditLogEntityDtoAction.PasswordResetAttempt:
                    return "PasswordResetAttempt";
                case AuditLogEntityDtoAction.Download:
                    return "Download";
                case AuditLogEntityDtoAction.Acknowledge:
                    return "Acknowledge";
                case AuditLogEntityDtoAction.Activate:
                    return "Activate";
                case AuditLogEntityDtoAction.Assign:
                    return "Assign";
                case AuditLogEntityDtoAction.BulkUpload:
                    return "BulkUpload";
                case AuditLogEntityDtoAction.UpdateFeature:
                    return "UpdateFeature";
                case AuditLogEntityDtoAction.ResumeJob:
                    return "ResumeJob";
                case AuditLogEntityDtoAction.Start:
                    return "Start";
                case AuditLogEntityDtoAction.End:
                    return "End";
                case AuditLogEntityDtoAction.Skip:
                    return "Skip";
                case AuditLogEntityDtoAction.Unassign:
                    return "Unassign";
                case AuditLogEntityDtoAction.Deactivate:
                    return "Deactivate";
                case AuditLogEntityDtoAction.CreateBlobFileSas:
                    return "CreateBlobFileSas";
                case AuditLogEntityDtoAction.DeleteBlobFile:
                    return "DeleteBlobFile";
                case AuditLogEntityDtoAction.Move:
                    return "Move";
                case AuditLogEntityDtoAction.Set:
                    return "Set";
                case AuditLogEntityDtoAction.StartDelete:
                    return "StartDelete";
                case AuditLogEntityDtoAction.ExploreStart:
                    return "ExploreStart";
                case AuditLogEntityDtoAction.ExploreEnd:
                    return "ExploreEnd";
                case AuditLogEntityDtoAction.Save:
                    return "Save";
            }
            // Only an integer cast to the enum outside the 35 declared values gets here, such as
            // (AuditLogEntityDtoAction)50, and the method returns null for it.
            return null;
        }

        internal static AuditLogEntityDtoAction? ParseAuditLogEntityDtoAction(this string value)
        {
            // Matching is ordinal and case-sensitive, as for any C# string switch, so "create" or
            // a null string matches nothing.
            switch( value )
            {
                // Parsing "Unknown" yields the member with value 0, a defined result distinct from
                // the null returned for unrecognised text.
                case "Unknown":
                    return AuditLogEntityDtoAction.Unknown;
                case "Create":
                    return AuditLogEntityDtoAction.Create;
                case "Update":
                    return AuditLogEntityDtoAction.Update;
                case "Delete":
                    return AuditLogEntityDtoAction.Delete;
                case "StartJob":
                    return AuditLogEntityDtoAction.StartJob;
                case "StopJob":
                    return AuditLogEntityDtoAction.StopJob;
                case "Associate":
                    return AuditLogEntityDtoAction.Associate;
                case "Upload":
                    return AuditLogEntityDtoAction.Upload;
                case "ChangeStatus":
                    return AuditLogEntityDtoAction.ChangeStatus;
                case "Import":
                    return AuditLogEntityDtoAction.Import;
                case "ChangePassword":
                    return AuditLogEntityDtoAction.ChangePassword;
                case "Register":
                    return AuditLogEntityDtoAction.Register;
                case "Toggle":
                    return AuditLogEntityDtoAction.Toggle;
                case "ResetPassword":
                    return AuditLogEntityDtoAction.ResetPassword;
                case "PasswordResetAttempt":
                    return AuditLogEntityDtoAction.PasswordResetAttempt;
                case "Download":
                    return AuditLogEntityDtoAction.Download;
                case "Acknowledge":
                    return AuditLogEntityDtoAction.Acknowledge;
                case "Activate":
                    return AuditLogEntityDtoAction.Activate;
                case "Assign":
                    return AuditLogEntityDtoAction.Assign;
                case "BulkUpload":
                    return AuditLogEntityDtoAction.BulkUpload;
                case "UpdateFeature":
                    return AuditLogEntityDtoAction.UpdateFeature;
                case "ResumeJob":
                    return AuditLogEntityDtoAction.ResumeJob;
                case "Start":
                    return AuditLogEntityDtoAction.Start;
                case "End":
                    return AuditLogEntityDtoAction.End;
                case "Skip":
                    return AuditLogEntityDtoAction.Skip;
                case "Unassign":
                    return AuditLogEntityDtoAction.Unassign;
                case "Deactivate":
                    return AuditLogEntityDtoAction.Deactivate;
                case "CreateBlobFileSas":
                    return AuditLogEntityDtoAction.CreateBlobFileSas;
                case "DeleteBlobFile":
                    return AuditLogEntityDtoAction.DeleteBlobFile;
                case "Move":
                    return AuditLogEntityDtoAction.Move;
                case "Set":
                    return AuditLogEntityDtoAction.Set;
                case "StartDelete":
                    return AuditLogEntityDtoAction.StartDelete;
                case "ExploreStart":
                    return AuditLogEntityDtoAction.ExploreStart;
                case "ExploreEnd":
                    return AuditLogEntityDtoAction.ExploreEnd;
                case "Save":
                    return AuditLogEntityDtoAction.Save;
            }
            // Any other text ends here and gives null without throwing, so the nullable result
            // must be checked before use.
            return null;
        }
    }
}
