/*
 * Logs that find is unsupported for a builder, activity type and property.
 */
namespace System.Activities.ViewModels.Interfaces;

internal interface IInternalDynamicDataSourceLoggerProxy
{
    void LogFindFeatureNotSupported(Type builderType, Type activityType, string propertyName);
}
