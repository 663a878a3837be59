/*
 * Holds string constants for the property names used to look up entries in designer model items.
 * For example, ModelItemMorphWrapper uses DisplayName with ModelItem.Properties. Each value comes
 * from nameof on its own identifier, so the string always matches the constant's name exactly. The
 * values are compile-time constants, so other assemblies copy them into their own compiled code
 * and keep the old strings until they are rebuilt.
 */
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public static class ModelItemPropertyNames
{
    /// <summary>
    /// nameof(Name) yields "Name". Renaming any constant here also changes its string, so every
    /// lookup that uses it would then target a different property name. The lookup in
    /// ModelItemMorphWrapper uses ?., so a DisplayName that no longer matches there is skipped
    /// without an error.
    /// </summary>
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
    public const string Key = nameof(Key);
    public const string Value = nameof(Value);
    public const string AvailableNamespaces = nameof(AvailableNamespaces);
    public const string Modifiers = nameof(Modifiers);
    public const string Namespace = nameof(Namespace);
    public const string DesignTimeVariableAnnotationText = nameof(DesignTimeVariableAnnotationText);
    public const string DesignTimeArgumentAnnotationText = nameof(DesignTimeArgumentAnnotationText);
    public const string IsInvalid = nameof(IsInvalid);
    public const string ErrorMessage = nameof(ErrorMessage);
    public const string Action = nameof(Action);
    public const string ItemsCollection = nameof(ItemsCollection);
    public const string Activities = nameof(Activities);
    public const string Nodes = nameof(Nodes);
    public const string Entry = nameof(Entry);
    public const string Exit = nameof(Exit);
    public const string States = nameof(States);
    public const string AllowedItemType = nameof(AllowedItemType);
    public const string Handler = nameof(Handler);
    public const string Body = nameof(Body);
    public const string Triggers = nameof(Triggers);
    public const string TypeArgument = nameof(TypeArgument);
    public const string Try = nameof(Try);
    public const string Catches = nameof(Catches);
    public const string Finally = nameof(Finally);
    public const string Then = nameof(Then);
    public const string Else = nameof(Else);
    public const string Trigger = nameof(Trigger);
    public const string Variables = nameof(Variables);
    public const string Arguments = nameof(Arguments);
    public const string Cases = nameof(Cases);
}
