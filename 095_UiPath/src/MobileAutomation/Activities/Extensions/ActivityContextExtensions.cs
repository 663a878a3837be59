using System;
using System.Activities;
using System.Linq;
using System.Reflection;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Contracts;

namespace UiPath.MobileAutomation.Activities.Extensions
{
    internal static class ActivityContextExtensions
    {
        private static readonly MethodInfo ApplySettingMethod =
            typeof(ActivityContextExtensions).GetMethod(nameof(ApplySetting), BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Gives each In argument of the activity that carries an <see cref="ArgumentSettingAttribute"/>
        /// and that the workflow left without an expression its project setting, else the attribute's
        /// default. Arguments with an expression keep what the workflow says.
        /// </summary>
        public static void ApplyPropertySettings(this ActivityContext context, Activity activity)
        {
            var settings = context.GetExtension<IExecutorRuntime>()?.Settings;
            foreach (var property in activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var setting = property.GetCustomAttributes(typeof(ArgumentSettingAttribute), true).OfType<ArgumentSettingAttribute>().FirstOrDefault();
                if (setting is null || !(property.GetValue(activity) is InArgument argument) || argument.Expression != null)
                {
                    continue;
                }

                ApplySettingMethod.MakeGenericMethod(argument.ArgumentType).Invoke(null, new object[] { context, argument, settings, setting });
            }
        }

        private static void ApplySetting<T>(ActivityContext context, InArgument argument, IExecutorSettings settings, ArgumentSettingAttribute setting)
        {
            if (settings != null && settings.TryGetValue(ArgumentSettingAttribute.GetSettingsKey(setting.Section, setting.Key), out T value))
            {
                argument.Set(context, value);
            }
            else if (setting.DefaultValue is T defaultValue)
            {
                argument.Set(context, defaultValue);
            }
        }

        /// <summary>
        /// The robot's view of the running workflow; null when the robot registered none.
        /// </summary>
        public static IWorkflowRuntime GetWorkflowRuntime(this ActivityContext context) => context.GetExtension<IWorkflowRuntime>();

        /// <summary>
        /// A value in seconds as whole milliseconds; an argument that is not set counts as zero.
        /// </summary>
        public static int GetAsMilliseconds(this InArgument<double> seconds, ActivityContext context) =>
            seconds is null ? 0 : (int)TimeSpan.FromSeconds(seconds.Get(context)).TotalMilliseconds;
    }
}
