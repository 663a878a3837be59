namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// The phase of the program's start in which a service is registered.
/// </summary>
internal enum RegistrationPhase
{
    ActivityDependenciesSetup
}

/// <summary>
/// Where a service stands in the registration order: its phase, then its number within the phase.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
internal sealed class RegistrationOrderAttribute : Attribute
{
    public RegistrationOrderAttribute(int order, RegistrationPhase phase)
    {
        Order = order;
        Phase = phase;
    }

    public int Order { get; }

    public RegistrationPhase Phase { get; }
}
