using System;
using System.Activities;
using System.Collections.Generic;
using UiPath.Robot.Activities.Api;

namespace UiPath.Word.Activities
{
    /// <summary>
    /// Writes an audit entry to the robot's log: the audit fields ride on the robot's log fields for
    /// that one entry.
    /// </summary>
    internal static class MessageLogAudit
    {
        private const string AuditFieldName = "auditMessage";
        private const string ActivityTypeFieldName = "activityType";

        public static void Log(ActivityContext context, string activityType, string message, Dictionary<string, object> auditParameters)
        {
            auditParameters ??= new Dictionary<string, object>();
            auditParameters[AuditFieldName] = true;
            auditParameters[ActivityTypeFieldName] = activityType ?? string.Empty;

            IDictionary<string, object> logFields = null;
            try
            {
                var workflowRuntime = context.GetExtension<IWorkflowRuntime>();
                logFields = workflowRuntime?.RobotSettings?.LogFields;
                if (logFields != null)
                {
                    foreach (var field in auditParameters)
                    {
                        logFields[field.Key] = field.Value;
                    }
                }

                workflowRuntime?.Log(new LogMessage
                {
                    EventType = System.Diagnostics.TraceEventType.Information,
                    IsUserLog = false,
                    Message = message
                }, context.WorkflowInstanceId);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
            }
            finally
            {
                if (logFields != null)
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
