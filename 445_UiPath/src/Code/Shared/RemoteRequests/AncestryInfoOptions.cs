/*
 * Empty class tied by TypeMapping to C++ UiPath::AncestryInfoOptions and marked GeneratorIgnore.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    [TypeMapping(GenLanguage.Cpp, "UiPath::AncestryInfoOptions")]
    [GeneratorIgnore]
    class AncestryInfoOptions
    {
    }
}
