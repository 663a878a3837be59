/*
 * Turns each activity method described by MethodMetadata into a XAML workflow that wraps one
 * instance of the activity. GenerateXamlWrapper loads the activity type and binds its In, Out and
 * InOut argument properties to C# expressions that name the method's parameters. It then builds
 * the activity and wraps it through the activity builder service. If the built activity passes
 * validation, its XAML is saved to the output folder. If it fails, the XAML is saved under the
 * Errors subfolder, next to a text file of the validation messages. Both folders are created in
 * the constructor.
 */
using System.Activities;
using System.Reflection;
using System.Activities.Validation;
using System.IO.Abstractions;
using System.Linq;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.Workflow.Operations.Serializer.Services;
using Microsoft.CSharp.Activities;

namespace UiPath.CodedWorkflowsApiGenerator.Services;

public class ActivityXamlWrapperGenerator : IActivityXamlWrapperGenerator
{
    private readonly WorkflowXamlSerializer _workflowXamlSerializer;
    private readonly IFileSystem _fileSystem;
    private readonly IWorkflowActivityBuilderService _workflowActivityBuilder;
    private string _outputPath;
    private string _errorsPath;

    public ActivityXamlWrapperGenerator(string outputPath, IFileSystem fileSystem,
                                        IInvalidXamlNodesFinder invalidXamlNodesFinder,
                                        IWorkflowActivityBuilderService workflowActivityBuilder)
    {
        _workflowXamlSerializer = new WorkflowXamlSerializer(fileSystem, invalidXamlNodesFinder, null);
        _fileSystem = fileSystem;
        _workflowActivityBuilder = workflowActivityBuilder;
        Initialize(outputPath);
    }

    public void GenerateXamlWrapper(MethodMetadata methodMetadata, string assemblyName)
    {
        // The type is looked up by assembly-qualified name. Type.GetType returns null when the
        // type is not found, and Activator.CreateInstance then throws. The type also needs a
        // public parameterless constructor.
        var activityType = Type.GetType($"{methodMetadata.ActivityName}, {assemblyName}");
        var activity = Activator.CreateInstance(activityType!) as Activity;

        SetArgumentsParameters(activity, activityType, methodMetadata);

        // Arguments are bound before this step, so the activity that is built, wrapped and
        // validated already carries the expressions.
        var builtActivity = activity.BuildActivity();

        var activityBuilder =
            _workflowActivityBuilder.ConstructActivityBuilder(methodMetadata, builtActivity);

        var outputPath = _outputPath;
        // Validation runs after the builder has been made, so a failing activity still gets its
        // XAML; only the target folder changes.
        if (!IsValidActivityBuild(builtActivity, methodMetadata.ActivityName))
        {
            outputPath = _errorsPath;
        }

        _workflowXamlSerializer.SaveToFile(Path.Combine(outputPath, ApiPackageUtils.XamlFileName(methodMetadata.MethodName)), activityBuilder);
    }

    private bool IsValidActivityBuild(Activity activity, string activityName)
    {
        var validationResults = ActivityValidationServices.Validate(activity);
        if (validationResults.Errors.Any())
        {
            // The error file is named after the activity, while the XAML file is named after the
            // method.
            _fileSystem.File.WriteAllLines(Path.Combine(_errorsPath, ApiPackageUtils.ErrorFileName(activityName)),
                validationResults.Errors.Select(e => e.Message));
            return false;
        }
        return true;
    }

    private static void SetArgumentsParameters(Activity activity, Type activityType, MethodMetadata methodMetadata)
    {
        var parameters = new List<ParameterMetadata>();
        parameters.AddRange(methodMetadata.Parameters);
        // The return parameter is appended to the ordinary parameters, so the eligibility check
        // sees it alongside them.
        if (methodMetadata.ReturnParameter != null)
        {
            parameters.Add(methodMetadata.ReturnParameter);
        }

        var properties = activityType.GetProperties();

        // In arguments get CSharpValue expressions, which only read a value. Out and InOut
        // arguments get CSharpReference expressions, which denote an assignable location.
        SetValueForArguments(activity,
            properties.Where(p => p.PropertyType.IsGenericInArgument()), parameters,
            typeof(CSharpValue<>), ArgumentDirection.In);
        SetValueForArguments(activity,
            properties.Where(p => p.PropertyType.IsGenericOutArgument()), parameters,
            typeof(CSharpReference<>), ArgumentDirection.Out);
        SetValueForArguments(activity,
            properties.Where(p => p.PropertyType.IsGenericInOutArgument()), parameters,
            typeof(CSharpReference<>), ArgumentDirection.InOut);
    }

    private static void SetValueForArguments(Activity activity, IEnumerable<PropertyInfo> properties,
        List<ParameterMetadata> activityParameters,
        Type cSharpType, ArgumentDirection direction)
    {
        foreach (var propertyInfo in properties)
        {
            // Only properties that pass the eligibility check against the parameter list are
            // replaced; the rest keep what the activity's constructor set.
            if (propertyInfo.IsEligibleProperty(activityParameters))
            {
                // The value type is the property's first generic argument. For example,
                // InArgument<string> gives string, and Argument.Create with direction In then
                // yields an InArgument<string> holding a CSharpValue<string> of the argument name.
                // A non-generic property falls back to object.
                var propertyType = propertyInfo.PropertyType.IsGenericType
                    ? propertyInfo.PropertyType.GenericTypeArguments[0]
                    : typeof(object);
                var argument = Argument.Create(propertyType, direction);
                var cSharpValueGenericType =
                    cSharpType.MakeGenericType(propertyType);
                var cSharpValue = Activator.CreateInstance(cSharpValueGenericType,
                    propertyInfo.ToArgumentName());
                argument.Expression = cSharpValue as ActivityWithResult;
                propertyInfo.SetValue(activity, argument);
            }
        }
    }

    private void Initialize(string outputDirectory)
    {
        _outputPath = outputDirectory;
        // The Errors folder lies inside the output folder. CreateDirectory does nothing if a
        // folder already exists, so reruns are fine.
        _errorsPath = Path.Combine(outputDirectory, "Errors");

        _fileSystem.Directory.CreateDirectory(_outputPath);
        _fileSystem.Directory.CreateDirectory(_errorsPath);
    }
}
