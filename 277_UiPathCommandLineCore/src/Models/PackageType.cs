/*
 * Kinds of package handled; Unknown is zero, the enum's default value.
 */
namespace UiPath.CommandLine.Core.Models;

public enum PackageType
{
    Unknown,
    Process,
    Library,
    Tests
}
