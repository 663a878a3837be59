/*
 * Empty class tied to C++ HWND through TypeMapping, marked GeneratorIgnore.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    [TypeMapping(GenLanguage.Cpp, "HWND")]
    [GeneratorIgnore]
    class HWND
    {
    }
}
