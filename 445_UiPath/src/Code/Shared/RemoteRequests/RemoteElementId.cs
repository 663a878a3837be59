/*
 * Empty class mapped to C++ UINT, so DestroyElementsRequest's id list holds UINT values.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    [TypeMapping(GenLanguage.Cpp, "UINT")]
    [GeneratorIgnore]
    class RemoteElementId
    {
    }
}
