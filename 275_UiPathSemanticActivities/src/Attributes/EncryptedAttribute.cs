namespace UiPath.Semantic.Activities.Attributes;

/// <summary>
/// Marks the annotated property as encrypted.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal class EncryptedAttribute : Attribute
{
}
