// Stand-in for the built-in activities' metadata package: its switch activity factory, the type by which
// the designer finds the package's assembly and its embedded metadata.
namespace UiPath.PackageActivitiesMetadata.Factories
{
    public sealed class SwitchFactory
    {
    }
}
