/*
 * Writes one information-level, non-user log entry through the workflow runtime and marks it as an
 * audit record. The caller's audit parameters, plus an audit flag and the activity type, are
 * copied into the robot's shared log fields only while this message is logged, then removed in the
 * finally block. Any error is traced rather than thrown, so auditing never fails the calling
 * activity.
 */
using System.Activities;
using System.Collections.Generic;
using UiPath.Activities.Contracts;

namespace UiPath.Excel.Activities
{
    internal static class MessageLogAudit
    {
        private const string AuditFieldName = "auditMessage";

        private const string ActivityTypeFieldName = "activityType";

        public static void Log(ActivityContext context, string activityType, string message, Dictionary<string, object> auditParameters)
        {
            IDictionary<string, object> recorderLogFields = null;
            try
            {
                // A null dictionary is replaced so the two fixed keys can always be added; a
                // dictionary the caller passes in is modified in place.
                auditParameters = auditParameters ?? new Dictionary<string, object>();
                auditParameters[AuditFieldName] = true;
                auditParameters[ActivityTypeFieldName] = activityType ?? string.Empty;

                var runInstance = context.GetExtension<IWorkflowRuntime>();
                recorderLogFields = runInstance?.RobotSettings?.LogFields;

                if (recorderLogFields != null)
                {
                    foreach (var key in auditParameters.Keys)
                    {
                        recorderLogFields[key] = auditParameters[key];
                    }
                }

                if (runInstance != null)
                {
                    runInstance.Log(new LogMessage()
                    {
                        EventType = System.Diagnostics.TraceEventType.Information,
                        IsUserLog = false,
                        Message = message,
                    }, context.WorkflowInstanceId);
                }
            }

            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
            finally
            {
                // remove added log fields
                if (recorderLogFields != null && auditParameters != null)
                {
                    // Every audit key is removed, including one that overwrote a field already
                    // present, so an earlier value under the same key is not restored.
                    foreach (var key in auditParameters.Keys)
                    {
                        recorderLogFields.Remove(key);
                    }
                }
            }
        }
    }
}
