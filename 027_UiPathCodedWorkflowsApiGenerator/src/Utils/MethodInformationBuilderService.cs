/*
 * Builds the method description for one activity. Parameters come from ActivityPropertiesUtils,
 * the lowest-ordered Out parameter becomes the return value, and the rest become arguments. An
 * activity with no usable name, with a backtick in its full name, or with a name in the skip list
 * yields null.
 */
using System.Collections.Immutable;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Utils;

public static class MethodInformationBuilderService
{
    private static readonly HashSet<string> AutoSkippedActivities = new()
    {
        "InvokeWorkflow",
        "InvokeProcess",
        "StartTimer",
        "StopTimer",
        "ResumeTimer",
        "TimeTrigger",
        "TimeoutScope"
    };

    public static MethodMetadata GenerateMethodInformation(ActivityInformation activityInformation, Type viewModelType)
    {
        var parameters = ActivityPropertiesUtils.GetOrBuildPropertyMetadata(viewModelType, activityInformation);

        var methodName = GetMethodName(activityInformation);

        if (methodName == null)
        {
            return null;
        }

        // With two Out parameters ordered 1 and 3, the one ordered 1 is returned and the other
        // stays an argument. With no Out parameter the return is null and every parameter stays an
        // argument.
        var returnParameter = GetReturnParameter(parameters);

        var methodArguments = parameters.Where(p => p != returnParameter).ToList();

        return new()
        {
            MethodName = methodName,
            Parameters = methodArguments,
            ReturnParameter = returnParameter,
            ActivityName =  activityInformation.FullName,
        };
    }

    private static ParameterMetadata GetReturnParameter(IEnumerable<ParameterMetadata> parameters)
    {
        var returnArguments = parameters.Where(p => p.Direction == System.Activities.ArgumentDirection.Out).OrderBy(p => p.OrderIndex).ToImmutableArray();

        if (returnArguments.Length == 0)
        {
            return null!;
        }

        return returnArguments.First();
    }

    private static string GetMethodName(ActivityInformation activityInformation)
    {
        // ShortName is used first, else the last dot-separated part of FullName;
        // Foo.SendMailActivity gives SendMail. Replace removes "Activity" wherever it appears in
        // the name, along with spaces and slashes.
        var methodName = (
            activityInformation.ShortName ?? activityInformation.FullName?.Split(".").LastOrDefault()
        )?.Replace("Activity", "")
            .Replace(" ", "")
            .Replace("/", "")
            .Replace("\\", "");

        if (methodName == null)
        {
            return null!;
        }

        // The skip list is checked against the cleaned name, so StartTimerActivity also becomes
        // StartTimer and is skipped.
        if (activityInformation.FullName?.Contains("`") == true || AutoSkippedActivities.Contains(methodName))
        {
            return null!;
        }

        return methodName;
    }
}
