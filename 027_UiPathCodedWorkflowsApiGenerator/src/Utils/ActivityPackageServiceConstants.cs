/*
 * Groups compile-time string constants naming variables, methods, a field, classes, properties and
 * an attribute. Because they are const, their values are copied into every assembly that reads
 * them at compile time, so a changed value takes effect there only after a rebuild.
 */
namespace UiPath.CodedWorkflowsApiGenerator.Utils;

public static class ActivityPackageServiceConstants
{ 
    /// <summary>
    /// Any value here that is used as an identifier must remain a valid C# identifier, and two
    /// equal names in one scope would clash.
    /// </summary>
    public const string PropertiesVariableName = "properties";
    public const string ResultVariableName = "executionResult";
    public const string ExecutorVariableName = "executor";
    public const string ExecuteMethodName = "Execute";
    public const string CreateWorkflowExecutorMethod = "CreateWorkflowExecutor";
    public const string WorkflowRuntimeField = "_workflowRuntime";
    public const string WorkflowRuntimeInterface = "WorkflowRuntime";
    public const string ActivityContextName = "activityContext";
    public const string ActivityContextClass = "ActivityContext";
    public const string GetExtensionMethodName = "GetExtension";
    public const string ParametersVariableName = "parameters";
    public const string WorkflowParametersClass = "WorkflowParameters";
    public const string CodedWorkflowsServiceResgitryAttributeName = "CodedWorkflowsServiceRegistry";
    public const string AutoImportedNamespacesPropertyName = "AutoImportedNamespaces";
    public const string AutoImportedTypesPropertyName = "AutoImportedTypes";
    public const string ServiceLocatorVariableName = "serviceLocator";
}
