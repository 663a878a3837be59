/*
 * Turns a dynamic activity description held in an ActivityModel into a configured workflow
 * Activity. ConfigureAsync picks a path. When the model carries dynamic activity details and the
 * platform's dynamic activities service resolves for the type, CreateDynamicActivity builds the
 * activity through that service. Otherwise ConfigureDapArguments decodes the Configuration
 * parameter itself, creates an empty activity through the factory and fills its Arguments list
 * from the remaining parameters. Field JSON objects are enriched in place by
 * SetFieldAdditionalProperties before being copied into each DynamicActivityFieldArgument. The
 * _decodeConfiguration flag, set through WithDecodeConfig, decides which Configuration encoding
 * InitDynamicParams expects.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.LanguageModel.Workflow.Helpers;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Platform.DynamicActivities;
using UiPath.Platform.ResourceHandling;
using UiPath.Workflow.Activities;
using UiPath.Workflow.Activities.Dynamic;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal partial class DynamicActivityConfigurator : IDynamicActivityConfigurator
{
    private readonly IActivityFactoryWrapper _activityFactoryWrapper;
    private readonly DeserializationOptions _deserializationOptions;
    private readonly ICodeConverterService _codeConverter;
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly IMetadataReferenceProvider _metadataProvider;
    /// <summary>
    /// When true, InitDynamicParams treats Configuration as zipped base64 and runs it through
    /// AddClrTypeInfoToFields; when false, it treats it as plain base64 of UTF-8 JSON. The flag
    /// stays set on the instance for every later call.
    /// </summary>
    private bool _decodeConfiguration;

    /// <summary>
    /// Fluent setter that returns the same instance; it must run before ConfigureAsync to affect
    /// decoding.
    /// </summary>
    public IDynamicActivityConfigurator WithDecodeConfig(bool decodeConfiguration)
    {
        _decodeConfiguration = decodeConfiguration;
        return this;
    }

    public DynamicActivityConfigurator(
        IActivityFactoryWrapper activityFactoryWrapper,
        DeserializationOptions deserializationOptions,
        ICodeConverterService codeConverter,
        ITypeNameResolver typeNameResolver,
        IMetadataReferenceProvider metadataProvider)
    {
        _activityFactoryWrapper = activityFactoryWrapper;
        _deserializationOptions = deserializationOptions;
        _codeConverter = codeConverter;
        _typeNameResolver = typeNameResolver;
        _metadataProvider = metadataProvider;
    }

    public async Task<Activity> ConfigureAsync(
        Type activityType,
        ActivityModel activityModel,
        WorkflowGeneratorContext context)
    {
        Activity activity;
        if (DapApiAvailable(activityModel.DynamicActivityDetails, activityType.FullName))
            activity = await CreateDynamicActivity(activityType, activityModel, context);
        else
            activity = await ConfigureDapArguments(activityType, activityModel, context);
        
        // Both paths still read these entries from Params, so they are removed only afterwards;
        // whatever processes Params next sees only ordinary field parameters.
        activityModel.Params.Remove("Configuration");
        activityModel.Params.Remove(DapConstants.ParamUiPathActivityTypeId);
        activityModel.Params.Remove(DapConstants.ParamConnectionId);
        return activity;
    }

    /// <summary>
    /// True only when the details string is non-empty, the platform exposes the dynamic activities
    /// API and a service resolves for the activity's full type name. A null FullName is checked as
    /// an empty string.
    /// </summary>
    private static bool DapApiAvailable(string dynamicActivityDetails, string? activityFullName)
    {
        return !string.IsNullOrEmpty(dynamicActivityDetails) && PlatformHelper.HasDynamicActivitiesApi() && PlatformHelper.DynamicActivitiesServiceCouldBeResolved(activityFullName ?? "");
    }

    private async Task<Activity> CreateDynamicActivity(Type activityType, ActivityModel activityModel, WorkflowGeneratorContext context)
    {
        // A configured model carries base64 UTF-8 JSON details that drive argument creation. An
        // unconfigured one falls back to handing the raw Configuration to the factory.
        if (activityModel.IsConfigured)
        {
            var configDetails = Encoding.UTF8.GetString(Convert.FromBase64String(activityModel.DynamicActivityDetails));
            var details = JsonConvert.DeserializeObject<DynamicActivityDetails>(configDetails);
            // Params still holds the Configuration, type id and connection id entries here. Null
            // Fields are replaced by an empty list.
            var arguments = await DynamicActivitiesServiceWrapper.CreateArguments(
                activityModel.Params,
                details?.Fields ?? ([]),
                context,
                _typeNameResolver,
                _deserializationOptions,
                _codeConverter,
                _metadataProvider);
            return await DynamicActivitiesServiceWrapper.CreateDynamicActivity(
                activityType,
                details!,
                activityModel.UiPathActivityTypeId ?? "",
                arguments);
        }

        // Plain base64 decoding with no unzipping, whatever _decodeConfiguration says.
        var clusterConfig = Encoding.UTF8.GetString(Convert.FromBase64String(activityModel.Configuration));
        return _activityFactoryWrapper.Create(activityType, clusterConfig, activityModel.UiPathActivityTypeId ?? "", context);
    }

    /// <summary>
    /// Any exception, including those from InitDynamicParams and the argument builder, is rethrown
    /// when AbortOnParameterError is set. Otherwise it is recorded in context.Errors and the method
    /// returns null.
    /// </summary>
    private async Task<Activity?> ConfigureDapArguments(
        Type activityType,
        ActivityModel activityModel,
        WorkflowGeneratorContext context)
    {
        try
        {
            InitDynamicParams(activityModel.Params,
                out var activityTypeId,
                out var connectionId,
                out var dynamicConfig);

            // Compact JSON with no whitespace, taken as a string before
            // SetFieldAdditionalProperties edits the field objects, so the configuration stored at
            // the next step lacks those edits.
            var compressedConfig = dynamicConfig.ToString(Formatting.None);

            Activity newActivity;
            //a v1 DAP activity that cannot be configured with the api
            if (!dynamicConfig.ContainsKey(DapConstants.FieldsContainerProperty))
            {
                // Without a fields container, the factory receives the whole compact configuration
                // and builds the activity itself; only the connection id is set afterwards.
                newActivity = _activityFactoryWrapper.Create(activityType, compressedConfig, activityTypeId, context);
                if (newActivity is null)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(connectionId))
                {
                    SetActivityProperty(newActivity, DapConstants.ParamConnectionId, connectionId);
                }

                return newActivity;
            }

            newActivity = _activityFactoryWrapper.Create(activityType, context, null);
            if (newActivity is null)
            {
                return null;
            }

            // The activity stores the configuration zipped and base64 encoded.
            SetActivityProperty(newActivity, DapConstants.ParamConfiguration, ZipHelper.StringToZipBase64(compressedConfig));
            SetActivityProperty(newActivity, DapConstants.ParamUiPathActivityTypeId, activityTypeId);

            if (!string.IsNullOrEmpty(connectionId))
            {
                SetActivityProperty(newActivity, DapConstants.ParamConnectionId, connectionId);
            }

            // The collection is instantiated below from this property's declared type, so its
            // absence is fatal.
            var argumentProp = TypeUtils.GetPropertyInfo(newActivity, DapConstants.NameArguments, null);
            if (argumentProp == null)
                throw new InvalidOperationException($"Failed to get the {DapConstants.NameArguments} property on {newActivity?.GetType().FullName}");

            // Every key except the three special ones is treated as a field value, and each must
            // match a field Identifier in the container or the builder throws.
            var parameters = activityModel.Params
                .Where(pair => !new[] {DapConstants.ParamConfiguration, DapConstants.ParamUiPathActivityTypeId, DapConstants.ParamConnectionId }.Contains(pair.Key))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            var containerObject = (JObject?)dynamicConfig[DapConstants.FieldsContainerProperty];
            if (containerObject is null)
            {
                return null;
            }

            var argumentCollection = await CreateFieldArgumentsFromParamModelsAsync(containerObject, argumentProp, parameters, context);
            SetActivityProperty(newActivity, DapConstants.NameArguments, argumentCollection);

            return newActivity;
        }
        catch (Exception e)
        {
            if (_deserializationOptions.AbortOnParameterError)
            {
                throw;
            }

            context.Errors.Add(e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Builds one DynamicActivityFieldArgument per field parameter. Each key is resolved against
    /// the container's Fields, and the container's Arguments lookup is passed to the resource
    /// inference.
    /// </summary>
    private async Task<IList> CreateFieldArgumentsFromParamModelsAsync(
        JObject containerObject,
        PropertyInfo argumentProp,
        Dictionary<string, ParameterModel> parameters,
        WorkflowGeneratorContext context)
    {
        // Both lookups are keyed by each entry's Identifier. A duplicate Identifier makes
        // ToDictionary throw, as does a missing Fields or Arguments array.
        var fields = new Dictionary<string, JObject>(containerObject[DapConstants.PropertyFields]!.ToDictionary(f => f["Identifier"]!.ToString(), f => (JObject)f));
        var arguments = new Dictionary<string, JObject>(containerObject[DapConstants.PropertyArguments]!.ToDictionary(f => f["Identifier"]!.ToString(), f => (JObject)f));
        // The list is created from the Arguments property's declared type, so that type must
        // implement IList.
        var argumentCollection = (IList)ObjectActivator.CreateInstance(argumentProp.PropertyType);
        // In/out inference for each parameter looks at entries already added in this loop, so
        // earlier parameters can affect how later ones are classified.
        foreach (var (fieldId, paramModel) in parameters)
        {
            if (!fields.TryGetValue(fieldId, out var field))
            {
                throw new InvalidOperationException($"Field with identifier '{fieldId}' could not be found in the Fields container");
            }

            // This is an exact, case-sensitive match on FILE. Such fields go through the resource
            // inference instead of the plain one.
            var isFileResource = field[DapConstants.PropertyType]?.ToString() == "FILE";

            // Any other model type aborts building the whole collection.
            if (paramModel is not ValueParameterModel valueParameterModel)
            {
                throw new InvalidOperationException($"The model of the argument should be a {nameof(ValueParameterModel)}. \nThe value of the argument is: {paramModel}");
            }

            var trimmedKey = DapInference.CreateTrimmedArgumentKey(fieldId);
            var exprText = valueParameterModel.Value;
            var isIn = DapInference.IsInArgument(exprText, argumentCollection, trimmedKey);
            var isOut = DapInference.IsOutArgument(exprText, argumentCollection, trimmedKey);

            var (argumentName, expr, shouldKeepArgument) = isFileResource
                ? DapInference.GetResourceTypeArgument(trimmedKey, exprText, isFileResource, isIn, isOut, arguments)
                : DapInference.GetArgumentNameAndExpression(trimmedKey, exprText, isIn, isFileResource, isOut);

            if (!shouldKeepArgument)
            {
                continue;
            }

            var dynArgField = new DynamicActivityFieldArgument();
            dynArgField.ActivityParameterName = trimmedKey;

            // The expression text from inference is stored as a string literal.
            dynArgField.Argument = new InArgument<string> { Expression = new Literal<string>(expr) };
            var dynamicArgumentCollection = argumentCollection;
            var dynamicArgumentsWithSameName = dynamicArgumentCollection.Cast<object>()
                .Select(a => (DynamicActivityFieldArgument)a)
                .Where(a => a.ActivityParameterName == argumentName);

            // Throws when an entry already in the list under the same parameter name reports this
            // field's identifier.
            if (dynamicArgumentsWithSameName.Any(a => a.Identifier == fieldId))
            {
                throw new InvalidOperationException($"An argument with identifier '{dynArgField.ActivityParameterName}' already exists!");
            }

            dynArgField.Name = argumentName;
            // This must run before the reads below. It writes the CLR type string, the identifier
            // and, for JIT fields, the type name into the field object those reads copy from.
            SetFieldAdditionalProperties(field);
            dynArgField.Location = TypeUtils.Deserialize<FieldLocation>(field[DapConstants.NameFieldLocation]?.ToString());
            dynArgField.Field = TypeUtils.FromJObject(field, TypeUtils.ClrTypeFromFieldJObject(field));
            dynArgField.TypeName = field[DapConstants.NameTypeName]?.ToString();
            dynArgField.CLRTypeString = field[DapConstants.NameClrTypeString]?.ToString();

            argumentCollection.Add(dynArgField);
        }

        return argumentCollection;
    }

    /// <summary>
    /// Configuration and type id must both be string literal models, or this throws. A connection
    /// id with any other model type is ignored and stays null.
    /// </summary>
    private void InitDynamicParams(
        IDictionary<string, ParameterModel> parameters,
        out string activityTypeId,
        out string? connectionId,
        out JObject dynamicConfig)
    {
        // extract activity config model
        if (!parameters.TryGetValue(DapConstants.ParamConfiguration, out var configurationModel) ||
            configurationModel is not StringLiteralModel configurationSpecificModel)
            throw new InvalidOperationException($"Missing mandatory {DapConstants.ParamConfiguration} param for a dynamic activity!");

        // extract activity type
        if (!parameters.TryGetValue(DapConstants.ParamUiPathActivityTypeId, out var activityTypeIdModel) ||
            activityTypeIdModel is not StringLiteralModel activityTypeIdSpecificModel)
            throw new InvalidOperationException($"Missing mandatory {DapConstants.ParamUiPathActivityTypeId} param for a dynamic activity!");

        // A null literal value becomes an empty type id.
        activityTypeId = activityTypeIdSpecificModel.Value ?? "";

        connectionId = null;

        if (parameters.TryGetValue(DapConstants.ParamConnectionId, out var connectionIdModel) &&
            connectionIdModel is StringLiteralModel connectionIdSpecificModel)
        {
            connectionId = connectionIdSpecificModel.Value;
        }

        // deserialize activity config
        var config = "";
        try
        {
            if (_decodeConfiguration)
            {
                var decodedConfig = ZipHelper.ZipBase64ToString(configurationSpecificModel.Value!);
                // Adding ClrTypeInfo to DAP fields.
                dynamicConfig = AddClrTypeInfoToFields(decodedConfig);
            }
            else
            {
                config = Encoding.UTF8.GetString(Convert.FromBase64String(configurationSpecificModel.Value!));
                dynamicConfig = JObject.Parse(config);
            }
        }
        catch (Exception ex)
        {
            // Any decode or parse failure is rethrown as InvalidOperationException carrying the
            // inner exception text.
            throw new InvalidOperationException($"Failed to deserialize {DapConstants.ParamConfiguration}: {config}.{ex}");
        }
    }
    
    /// <summary>
    /// A property name that cannot be found throws here, and a value of the wrong type makes
    /// SetValue throw.
    /// </summary>
    private void SetActivityProperty(Activity targetActivity, string propertyName, object value)
    {
        var propertyInfo = TypeUtils.GetPropertyInfo(targetActivity, propertyName, null);

        if (propertyInfo == null)
        {
            throw new InvalidOperationException($"Failed to get the {propertyName} property" +
                                                $" on {targetActivity?.GetType().FullName}");
        }

        propertyInfo.SetValue(targetActivity, value);
    }

    /// <summary>
    /// Enriches a field JSON object in place with its CLR type, a computed identifier and JIT type
    /// data. The object belongs to the parsed configuration, so later reads of the same field see
    /// these values.
    /// </summary>
    private void SetFieldAdditionalProperties(JObject field)
    {
        var fieldLocation = FieldLocation.None;
        if (field.ContainsKey(DapConstants.PropertyFieldLocation))
        {
            // The parse is case-insensitive. On failure, TryParse leaves the enum's default value
            // in fieldLocation.
            Enum.TryParse((field[DapConstants.PropertyFieldLocation])?.ToString(), true, out fieldLocation);
        }

        var isJitField = false;
        if (field.ContainsKey("IsJitField"))
        {
            // A non-boolean IsJitField token makes this cast throw.
            isJitField = (bool)field["IsJitField"]!;
        }

        var typeString = field[DapConstants.NameType]?.ToString();
        var format = field["Format"]?.ToString();

        // Output fields get nullable value types unless the resolver matches the type string
        // directly; for example, a BOOLEAN output becomes bool?.
        var clrType = FieldTypeHelper.GetClrType(
            field["Name"]?.ToString() ?? "",
            typeString ?? "",
            format,
            fieldLocation == FieldLocation.Output,
            _typeNameResolver);

        field[DapConstants.NameClrTypeString] = clrType.AssemblyQualifiedName;
        // This overwrites Identifier, while the fields dictionary in the caller keeps the key it
        // read earlier.
        field[DapConstants.NameIdentifier] = ComputeIdentifier(
            field["Name"]?.ToString() ?? "",
            fieldLocation,
            isJitField,
            clrType);
        if (isJitField)
        {
            field[DapConstants.NameTypeName] = clrType.Name;
            if (clrType.IsArray)
            {
                field[DapConstants.PropertyIsJitArray] = true;
            }
        }
    }

    /// <summary>
    /// Non-primary output fields get an out_ prefix. For example, a string output named Result
    /// becomes out_Result, while an IResource output or a JIT field stays Result. The result then
    /// passes through NamingHelper.GetValidDesignPropertyName.
    /// </summary>
    private static string ComputeIdentifier(string name, FieldLocation location, bool isJitField, Type clrType)
    {
        var identifier = name;
        if (location == FieldLocation.Output && !IsPrimaryOutputField(isJitField, location, clrType))
            identifier = "out_" + identifier;

        return NamingHelper.GetValidDesignPropertyName(identifier);
    }

    /// <summary>
    /// Any JIT field counts as primary; otherwise only an output field whose type is exactly
    /// IResource does.
    /// </summary>
    private static bool IsPrimaryOutputField(bool isJitField, FieldLocation location, Type clrType)
    {
        return isJitField || (location == FieldLocation.Output && clrType == typeof(IResource));
    }
}
