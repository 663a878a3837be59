namespace UiPath.LanguageModel.Workflow.Models;

/// <summary>
/// Inputs for configuring one activity, all held as text.
/// </summary>
public class ConfigureActivityPayload
{
    /// <summary>
    /// Values are stored as given with no validation, so any of them may be null.
    /// </summary>
    public ConfigureActivityPayload(string workflow, string activityTypeDefinition, string additionalTypeDefinitions, string currentActivityYaml)
    {
        Workflow = workflow;
        ActivityTypeDefinition = activityTypeDefinition;
        AdditionalTypeDefinitions = additionalTypeDefinitions;
        CurrentActivityYaml = currentActivityYaml;
    }

    /// <summary>
    /// XML format, it will be populated with the outputs of WorkflowGenerationResult, which should include all variables and default namespaces
    /// </summary>
    public string Workflow { get; }

    /// <summary>
    /// The yaml of the activity
    /// Contains definition and all it's properties
    /// Has to be generated from the ActivityDefinitionBuilder
    /// </summary>
    public string ActivityTypeDefinition { get; }

    /// <summary>
    /// Needs to contain the additional types like the enums, the complex types
    /// By default, it has to include the types of each property
    /// Enums will be converted to strings but there is a possibility to add the whole enums definition
    /// and specify which enum has to be converted to a variable with an enum type
    /// Has to be generated from the ActivityDefinitionBuilder
    /// </summary>
    public string AdditionalTypeDefinitions { get; }

    /// <summary>
    /// The yaml model of the current activity
    /// </summary>
    public string CurrentActivityYaml { get; }
}
