/*
 * Marks dynamic activities in an activity model and replaces their ordinary parameters with
 * serialized dynamic arguments. When the platform's dynamic-activities API exists and recognises
 * the activity, the service supplies the details. Its managed properties are removed from Params,
 * its arguments are serialized and added, and the details are kept as base64 JSON unless output is
 * simulated. Otherwise, activities that DynamicActivitySerializer.IsDAP accepts lose their
 * Arguments param and get parameters serialized from the activity itself. Both branches set
 * IsDynamic and IsConfigured.
 */
using System;
using System.Activities;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using UiPath.LanguageModel.Workflow.DynamicActivities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class DynamicActivityVisitor : IDynamicActivityVisitor
{
    private readonly SerializationOptions _serializationOptions;
    private readonly ICodeConverterService _codeConverter;
    private readonly DynamicActivitySerializer _dapSerializer = new();

    public DynamicActivityVisitor(ICodeConverterService codeConverter, SerializationOptions options)
    {
        _serializationOptions = options;
        _codeConverter = codeConverter;
    }

    public async Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        if (DapApiAvailable(activity.GetType().FullName)
            && DynamicActivitiesServiceWrapper.IsDapActivity(activity))
        {
            var dynamicActivityDetails = await DynamicActivitiesServiceWrapper.GetDynamicActivityDetails(activity);

            var dynamicActivityProperties = DynamicActivitiesServiceWrapper.GetManagedProps(dynamicActivityDetails);
            foreach (var property in dynamicActivityProperties)
            {
                // Removing the managed properties first frees those keys for the dynamic
                // parameters added below.
                result.Params.Remove(property);
            }

            var dynamicArguments = DynamicActivitiesServiceWrapper.GetArguments(dynamicActivityDetails);
            // With no arguments from the service, the model keeps only its remaining parameters,
            // but it is still marked dynamic.
            if (dynamicArguments != null)
            {
                foreach (var param in await _dapSerializer.GetDynamicParamsAsync(
                    dynamicArguments,
                    _serializationOptions.ConvertVBExpressions ? _codeConverter : null,
                    context,
                    _serializationOptions.SkipNull))
                {
                    result.Params.Add(param.Key, param.Value);
                }
            }

            result.IsDynamic = true;
            result.IsConfigured = true;
            if (!_serializationOptions.SimulateModelOutput)
            {
                // The details object is serialized to JSON, then to UTF-8 bytes, then to base64,
                // so it is stored as one opaque string.
                result.DynamicActivityDetails = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dynamicActivityDetails)));
            }
        }
        else if (DynamicActivitySerializer.IsDAP(activity))
        {
            result.IsDynamic = true;
            result.IsConfigured = true;
            // Arguments is dropped because its entries come back below as separate parameters.
            result.Params.Remove("Arguments");
            foreach (var param in await _dapSerializer.GetDynamicParamsAsync(
                activity,
                _serializationOptions.ConvertVBExpressions ? _codeConverter : null,
                context,
                _serializationOptions.SkipNull))
            {
                result.Params.Add(param.Key, param.Value);
            }
        }
    }

    private static bool DapApiAvailable(string activityFullName)
    {
        return PlatformHelper.HasDynamicActivitiesApi()
            && PlatformHelper.DynamicActivitiesServiceCouldBeResolved(activityFullName ?? "");
    }
}
