using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.App.Desktop.Analytics
{
    public static class CommandAnalyticsExtensions
    {
        /// <summary>
        /// Reports each execution of the command to analytics under the action name.
        /// </summary>
        public static TCommand WithAnalytics<TCommand>(this TCommand command, string actionName, bool isPageLoadEvent = false)
            where TCommand : CommandBase
        {
            command.AnalyticsActionName = actionName;
            command.IsPageLoadEvent = isPageLoadEvent;
            return command;
        }

        /// <summary>
        /// Reports each execution of the command under the action name, with the value that <paramref name="value"/>
        /// gives at that time.
        /// </summary>
        public static TCommand WithAnalytics<TCommand>(this TCommand command, string actionName, Func<string> value, bool isPageLoadEvent = false)
            where TCommand : CommandBase
        {
            command.AnalyticsActionName = actionName;
            command.AnalyticsValue = value;
            command.IsPageLoadEvent = isPageLoadEvent;
            return command;
        }
    }
}
