/*
 * Empty class that TypeMapping ties to the C++ UiWebScreenShotFormat type, marked GeneratorIgnore.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    [TypeMapping(GenLanguage.Cpp, "UiWebScreenShotFormat")]
    [GeneratorIgnore]
    class UiWebScreenShotFormat
    {
    }
}
