/*
 * Holds the expression service's reply: the completion message, the prompt messages, the token
 * usage and the raw Result text. GetExpression parses Result as YAML with underscored naming into
 * an explanation, an expression and a note.
 */
using System.Text.Json.Serialization;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

internal class GenerateExpressionResponse
{
    public CompletionInfo? Completion { get; set; }

    public PromptInfo[]? Prompt { get; set; }

    public string? Result { get; set; }

    public UsageInfo? Usage { get; set; }

    public ExpressionInfo GetExpression()
    {
        // A new YAML deserializer is built on each call; the underscored convention maps
        // snake_case keys onto the Pascal-case properties.
        var deserializer = new DeserializerBuilder()
            .WithNamingConvention(UnderscoredNamingConvention.Instance)
            .Build();

        return deserializer.Deserialize<ExpressionInfo>(Result);
    }

    public class ExpressionInfo
    {
        public string? Explanation { get; set; }

        public string? Expression { get; set; }

        public string? Note { get; set; }
    }

    public class CompletionInfo
    {
        public string? Content { get; set; }

        public string? Role { get; set; }
    }

    public class PromptInfo
    {
        public string? Content { get; set; }

        public string? Role { get; set; }
    }

    public class UsageInfo
    {
        /// <summary>
        /// These System.Text.Json attributes map the snake_case usage fields, and they apply only
        /// when the reply is read with System.Text.Json.
        /// </summary>
        [JsonPropertyName("completion_tokens")]
        public int CompletionTokens { get; set; }

        [JsonPropertyName("prompt_tokens")]
        public int PromptTokens { get; set; }

        [JsonPropertyName("total_tokens")]
        public int TotalTokens { get; set; }
    }
}
