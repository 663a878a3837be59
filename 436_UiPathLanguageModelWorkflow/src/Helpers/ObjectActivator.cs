namespace UiPath.LanguageModel.Workflow.Helpers;

/// <summary>
/// Creates objects of a type known only at run time through its public parameterless constructor.
/// </summary>
internal static class ObjectActivator
{
    public static object CreateInstance(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        return Activator.CreateInstance(type)
               ?? throw new InvalidOperationException($"Could not create an instance of {type.FullName}.");
    }
}
