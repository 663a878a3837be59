/*
 * Records one Type at assembly level, stored as given and read back through Type.
 */
namespace UiPath.Shared.Attributes;

[AttributeUsage(AttributeTargets.Assembly)]
internal class PackageRuntimeInitializerAttribute : Attribute
{
    public PackageRuntimeInitializerAttribute(Type type)
    {
        Type = type;
    }

    public Type Type { get; }
}
