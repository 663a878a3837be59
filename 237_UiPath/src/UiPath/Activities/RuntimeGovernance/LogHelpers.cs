/*
 * Maps a rule's default action onto a trace event level and builds the text of a rule log message.
 */
using System;
using System.Diagnostics;

namespace UiPath.Activities.RuntimeGovernance
{
    public static class LogHelpers
    {
        /// <summary>
        /// A null rule fails with NullReferenceException when DefaultAction is read.
        /// </summary>
        public static TraceEventType GetLogTraceTypeFromRule(IRule rule)
        {
            switch (rule.DefaultAction)
            {
                case RuleActionType.Verbose:
                    return TraceEventType.Verbose;
                case RuleActionType.Info:
                    return TraceEventType.Information;
                case RuleActionType.Warning:
                    return TraceEventType.Warning;
                case RuleActionType.Error:
                    return TraceEventType.Error;
                default:
                    // Any value outside the four named actions, such as (RuleActionType)4, throws,
                    // and the reported parameter name is "DefaultAction".
                    throw new ArgumentOutOfRangeException(nameof(rule.DefaultAction));
            }
        }
        
        public static string CreateMessage(string ruleName, string activityName, string message, string recommendation)
        {
            // Null parts interpolate as empty text, so a null activityName gives "R1: : failed".
            var logMessage = $"{ruleName}: {activityName}: {message}";

            // A null, empty or whitespace-only recommendation is dropped, so the message stays on
            // one line.
            if (string.IsNullOrWhiteSpace(recommendation) == false)
            {
                logMessage += Environment.NewLine + recommendation;
            }

            return logMessage;
        }
    }
}
