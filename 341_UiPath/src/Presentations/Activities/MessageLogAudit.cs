/*
 * Writes an informational, non-user audit entry through the workflow runtime, briefly merging the
 * audit parameters into the robot's shared log fields so they go out with that one message. The
 * parameters are tagged with an audit flag and the activity type, copied into the log fields, the
 * message is logged, and the finally block removes those keys again. Any failure is traced instead
 * of thrown.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics;
using UiPath.Activities.Contracts;

namespace UiPath.Presentations.Activities
{
    internal static class MessageLogAudit
    {
        private const string AuditFieldName = "auditMessage";
        private const string ActivityTypeFieldName = "activityType";

        public static void Log(ActivityContext context, string activityType, string message, Dictionary<string, object> auditParameters)
        {
            IDictionary<string, object> logFields = null;
            try
            {
                // A dictionary passed by the caller is changed in place and keeps the two added
                // keys.
                auditParameters = auditParameters ?? new Dictionary<string, object>();
                auditParameters[AuditFieldName] = true;
                auditParameters[ActivityTypeFieldName] = activityType ?? string.Empty;

                var workflowRuntime = context.GetExtension<IWorkflowRuntime>();
                logFields = workflowRuntime?.RobotSettings?.LogFields;
                if(logFields != null)
                {
                    foreach (var key in auditParameters.Keys)
                    {
                        logFields[key] = auditParameters[key];
                    }
                }
                workflowRuntime?.Log(new LogMessage
                {
                    EventType = TraceEventType.Information,
                    IsUserLog = false,
                    Message = message
                }, context.WorkflowInstanceId);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
            finally
            {
                // The keys are removed even after an exception, so audit values are not left in
                // the shared fields for later messages.
                if(logFields != null && auditParameters != null)
                {
                    foreach (var key in auditParameters.Keys)
                    {
                        logFields.Remove(key);
                    }
                }
            }
        }

    }
}
