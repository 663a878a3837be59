/*
 * Turns a view-model type's properties into parameter metadata for a generated method. A public
 * property is kept only if its type passes IsProperty and its first generic argument is not a
 * nested type. Each kept property becomes a ParameterMetadata, described first by
 * BuildPropertyInformation, then by the matching entry in the activity information, then by a
 * default. Parameters whose argument name is ContinueOnError or DisplayName, in any letter case,
 * are dropped.
 */
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Utils;

public static class ActivityPropertiesUtils
{
    public static HashSet<ParameterMetadata> GetOrBuildPropertyMetadata(
        Type viewModelType,
        ActivityInformation activityInformation)
    {
        // The skip check runs after mapping, so it tests the lowercased name from ToArgumentName,
        // not the CLR property name.
        return viewModelType.GetProperties().ToList()
            .Where(p => p.PropertyType.IsProperty() && !IsContainedWithinClass(p.PropertyType))
            .Select(p => p.GetAndSetUpProperty(activityInformation))
            .Where(p => !AutoSkippedProperties.Contains(p.Name.ToLowerInvariant()))
            .ToHashSet();
    }

    private static readonly HashSet<string> AutoSkippedProperties = new()
    {
        "continueonerror",
        "displayname"
    };

    private static bool IsContainedWithinClass(this Type type)
    {
        // A non-generic type has an empty argument array and falls back to object, which is not
        // nested, so the property is kept.
        var genericType = type.GenericTypeArguments?.FirstOrDefault() ?? typeof(object);

        return genericType.IsNested;
    }
    
    private static ParameterMetadata GetAndSetUpProperty(
        this System.Reflection.PropertyInfo propertyInfo,
        ActivityInformation activityInformation)
    {
        var information = SetUpPropertyInformation(propertyInfo, activityInformation);

        var genericType = propertyInfo.PropertyType.GenericTypeArguments?.FirstOrDefault() ?? typeof(object);

        // A missing IsRequired counts as required, and a missing OrderIndex sorts the parameter
        // last through int.MaxValue.
        return new()
        {
            IsRequired = information.IsRequired ?? true,
            Type = genericType,
            OrderIndex = information.OrderIndex ?? int.MaxValue,
            Direction = propertyInfo.PropertyType.GetDirectionOfParameter(),
            Name = information.ToArgumentName(),
            OriginalName = information.Name
        };
    }

    private static PropertyInformation SetUpPropertyInformation(
        System.Reflection.PropertyInfo propertyInfo,
        ActivityInformation activityInformation)
    {
        var existingMetadata = propertyInfo.BuildPropertyInformation();

        if (existingMetadata != null) return existingMetadata;

        var metadataFromActivityInformation =
            activityInformation.Properties?.Where(p => p.Name == propertyInfo.Name).FirstOrDefault();

        if (metadataFromActivityInformation != null)
            return metadataFromActivityInformation;

        // The fallback is required and gets int.MinValue, so it sorts before every ordered
        // parameter.
        return new PropertyInformation
        {
            IsPrincipal = true,
            IsVisible = false,
            IsRequired = true,
            PlaceholderKey = null,
            OrderIndex = int.MinValue,
            ColumnOrder = null,
            DisplayNameKey = propertyInfo.Name,
            Name = propertyInfo.Name
        };
    }
}
