/*
 * Holds an expression-generation request: the prompt, language, type definitions and variables in
 * scope, ready for JSON serialization.
 */
using System;
using System.Text.Json.Serialization;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

public class GenerateExpressionRequest
{
    public string UserRequest { get; set; }
    public VariableInfo[] AvailableVariables { get; set; }
    public string ExpressionLanguage { get; set; }
    public string ExpressionTypeDefinition { get; set; }
    public string AdditionalTypeDefinitions { get; set; }

    public class VariableInfo
    {
        public string Name { get; set; }
        
        [JsonIgnore]
        public Type Type { get; set; }

        /// <summary>
        /// Emits Type.Name, without namespace, under "type"; the Type object itself is ignored.
        /// </summary>
        [JsonPropertyName("type")]
        public string TypeName => Type.Name;
    }
}
