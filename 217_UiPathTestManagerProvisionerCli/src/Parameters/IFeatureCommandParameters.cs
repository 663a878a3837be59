/*
 * Contract for feature commands. FeatureSettingsPath returns null unless an implementer declares
 * its own.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public interface IFeatureCommandParameters
{
    public FeatureAction Action { get; set; }
    public string FeatureSettingsPath => null;
}
