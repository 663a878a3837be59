/*
 * Turns workflow designer model changes and template actions into telemetry events.
 * ProcessModelChanged sorts each model change by its type. Property changes on activity items
 * become PropertyChanged events, and items added to collections or dictionaries become
 * ActivityAdded events; any other change type is ignored. Both paths start from the same list of
 * activity type and package parameters and then append their own, with type and package names
 * passed through the privacy-aware helpers. Each handler catches and traces its own exceptions, so
 * a telemetry failure does not reach the designer.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = System.Activities.Activity;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Properties;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Models;
using UiPath.Project.ProjectData.Metadata;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Analytics
{
    internal static class WorkflowAnalyticsExtensions
    {
        /// <summary>
        /// Entry point for designer model-change events; isModern feeds only the DesignExperience
        /// parameter of added-activity events. Any exception, including one from a null
        /// ModelChangeInfo, is traced and swallowed here.
        /// </summary>
        public static void ProcessModelChanged(this ITelemetryProvider telemetryProvider, ModelChangedEventArgs e, bool isModern, IActivityLoaderService activityLoaderService)
        {
            try
            {
                var modelChangeInfo = e.ModelChangeInfo;
                switch (modelChangeInfo.ModelChangeType)
                {
                    case ModelChangeType.PropertyChanged:
                        ProcessModelPropertyChanged(telemetryProvider, modelChangeInfo, activityLoaderService);
                        break;
                    case ModelChangeType.CollectionItemAdded:
                    case ModelChangeType.DictionaryKeyValueAdded:
                        ProcessModelItemAdded(telemetryProvider, modelChangeInfo, isModern, activityLoaderService);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private static void ProcessModelItemAdded(ITelemetryProvider telemetryProvider, ModelChangeInfo modelChangeInfo, bool isModern, IActivityLoaderService activityLoaderService)
        {
            try
            {
                // Only items whose type derives from Activity and whose Id property value is null
                // are reported as newly added.
                if(typeof(Activity).IsAssignableFrom(modelChangeInfo.Value.ItemType) && modelChangeInfo?.Value?.Properties["Id"]?.Value is null)
                {
                    var telemetryParameters = GetStandardActivityTelemetryParameters(modelChangeInfo.Value.ItemType, activityLoaderService);
                    // Package name and version are appended here even when the standard parameters
                    // came back empty for ActivityForBindingArgument types; a model the loader
                    // cannot find yields null values.
                    var activity = activityLoaderService.SearchForActivityModel(modelChangeInfo.Value.ItemType);
                    var packageName = AnalyticsHelpers.GetPrivacyAwareTypeName(activity?.PackageName);
                    telemetryParameters.Add(("PackageName", packageName));
                    telemetryParameters.Add(("PackageVersion", activity?.PackageVersion));
                    telemetryParameters.Add(("DesignExperience", isModern ? "Modern" : "Classic"));
                    // Example: adding an activity in the classic experience sends ActivityType,
                    // ActivityPackage, ActivityPackageVersion, PackageName, PackageVersion and
                    // DesignExperience set to Classic.
                    telemetryProvider.FireEvent("S.Activities.ActivityAdded", telemetryParameters.ToArray());
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// Reports a property change on an activity item. The property name is sent as-is for types
        /// the helper treats as UiPath-related and anonymized otherwise. A value is sent only for
        /// UiPath-related types, and only when ReturnPropertyValueIfAllowed lets it through.
        /// </summary>
        private static void ProcessModelPropertyChanged(ITelemetryProvider telemetryProvider, ModelChangeInfo modelChangeInfo, IActivityLoaderService activityLoaderService)
        {
            try
            {
                if (typeof(Activity).IsAssignableFrom(modelChangeInfo.Subject.ItemType))
                {
                    var telemetryParameters = GetStandardActivityTelemetryParameters(modelChangeInfo.Subject.ItemType, activityLoaderService);
                    var isUiPathRelatedChange = AnalyticsHelpers.IsUiPathRelatedTypeName(modelChangeInfo.Subject.ItemType.FullName);
                    var propertyName = isUiPathRelatedChange
                        ? modelChangeInfo.PropertyName
                        : AnalyticsHelpers.AnonymizeString(modelChangeInfo.PropertyName);
                    telemetryParameters.Add(("PropertyName", propertyName));
                    if (isUiPathRelatedChange)
                    {
                        // Value is the new model item, and its Source is the model property
                        // holding it; the type of that property decides whether the value may be
                        // reported.
                        var propertyValueIfAllowed = ReturnPropertyValueIfAllowed(modelChangeInfo.Value?.Source);
                        if (propertyValueIfAllowed != null)
                        {
                            telemetryParameters.Add(("PropertyValue", propertyValueIfAllowed.ToString()));
                        }
                    }

                    telemetryProvider.FireEvent("S.Activities.PropertyChanged", telemetryParameters.ToArray());
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// Only promptable templates of the RPA document type are tracked; any other template sends
        /// nothing.
        /// </summary>
        public static void LogTemplateTelemetry(this ITelemetryProvider telemetryProvider, IDocumentTemplate template)
        {
            if (template is PromptableWorkflowTemplate aiTemplate && aiTemplate.DocumentType == WorkflowDocumentType.RPA)
            {
                telemetryProvider.TrackAction("CreateNewExecutionTemplate");
            }
        }
        /// <summary>
        /// Sends one SetExecutionTemplate action whose parameters are compact JSON. For example, a
        /// null TemplatePath with count 3 gives
        /// {"SetExecutionTemplateOperation":"Cleared","Count":3}.
        /// </summary>
        public static void LogTemplateTelemetry(this ITelemetryProvider telemetryProvider, ExecutionTemplateModel vm, int count = 1)
        {
            var serializedExecutionTemplate = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                ["SetExecutionTemplateOperation"] = vm.TemplatePath == null ? "Cleared" : "Set",
                ["Count"] = count
            }, Formatting.None);

            telemetryProvider.TrackAction("SetExecutionTemplate", parameters: serializedExecutionTemplate);
        }

        /// <summary>
        /// Allow-list for reporting property values: an enum value goes out as its name string, a
        /// boolean as the boxed bool, and anything else, or a null property, as null, which the
        /// caller takes as "send nothing".
        /// </summary>
        internal static object ReturnPropertyValueIfAllowed(ModelProperty propertyModel)
        {
            if (propertyModel == null)
                return null;

            if (propertyModel.PropertyType.IsEnum)
            {
                // A null computed value gives null here, so no value is sent.
                return propertyModel.ComputedValue?.ToString();
            }

            // IsAssignableFrom(typeof(bool)) also accepts bool?, object and the interfaces bool
            // implements, so the runtime check on ComputedValue is what limits the output to an
            // actual bool.
            if (propertyModel.PropertyType.IsAssignableFrom(typeof(bool)) && propertyModel.ComputedValue is bool)
            {
                return propertyModel.ComputedValue;
            }

            return null;
        }

        /// <summary>
        /// Builds the shared ActivityType, ActivityPackage and ActivityPackageVersion parameters;
        /// for constructed ActivityForBindingArgument&lt;&gt; types the list comes back empty.
        /// </summary>
        private static List<(string Name, object Value)> GetStandardActivityTelemetryParameters(Type activityType, IActivityLoaderService activityLoaderService)
        {
            var telemetryParameters = new List<(string Name, object Value)>();
            // Non-generic types pass on the first condition and are never asked for their generic
            // definition, which would throw for them.
            if (!activityType.IsGenericType || activityType.GetGenericTypeDefinition() !=
                                            typeof(ActivityForBindingArgument<>))
            {
                var activity = activityLoaderService.SearchForActivityModel(activityType);
                var activityTypeName = AnalyticsHelpers.GetPrivacyAwareTypeName(activityType);
                var activityPackageName = AnalyticsHelpers.GetPrivacyAwareTypeName(activity?.PackageName);
                telemetryParameters.Add(("ActivityType", activityTypeName));
                telemetryParameters.Add(("ActivityPackage", activityPackageName));
                telemetryParameters.Add(("ActivityPackageVersion", activity?.PackageVersion));
            }
            return telemetryParameters;
        }
    }
}
