/*
 * Holds constant property-name strings for reading ModelItem properties by name. Each value comes
 * from nameof on the constant itself, so it equals the constant's own identifier: Name is "Name"
 * and ExpressionText is "ExpressionText".
 */
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Renaming a constant also changes its value, so every lookup that uses it would then ask for
    /// the new property name.
    /// </summary>
    internal static class ModelItemPropertyNames
    {
        public const string Name = nameof(Name);
        public const string DisplayName = nameof(DisplayName);
        public const string AnnotationText = nameof(AnnotationText);
        public const string IsRequired = nameof(IsRequired);
        public const string ArgumentType = nameof(ArgumentType);
        public const string Private = nameof(Private);
        public const string Implementation = nameof(Implementation);
        public const string Imports = nameof(Imports);
        public const string Expression = nameof(Expression);
        public const string ExpressionText = nameof(ExpressionText);
        public const string Condition = nameof(Condition);
        public const string CompletionCondition = nameof(CompletionCondition);
        public const string Type = nameof(Type);
        public const string Default = nameof(Default);
        public const string Properties = nameof(Properties);
        public const string Value = nameof(Value);
        public const string AvailableNamespaces = nameof(AvailableNamespaces);
        public const string Modifiers = nameof(Modifiers);
        public const string Namespace = nameof(Namespace);
    }
}
