/*
 * Offers three fixed validation profiles, and only InstallTime enforces required properties. The
 * private constructor means no other profiles can be created.
 */
namespace UiPath.Solutions.Core.Abstractions;

public class ResourceValidationOptions
{
    private ResourceValidationOptions(bool shouldEnforceRequired)
    {
        this.ShouldEnforceRequired = shouldEnforceRequired;
    }

    public bool ShouldEnforceRequired { get; }

    public static ResourceValidationOptions DesignTime { get; } = new(false);
    public static ResourceValidationOptions ConfigTime { get; } = new(false);
    public static ResourceValidationOptions InstallTime { get; } = new(true);
}
