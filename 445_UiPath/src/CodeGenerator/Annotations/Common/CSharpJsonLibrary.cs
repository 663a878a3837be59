/*
 * Names two C# JSON libraries as choices: System.Text.Json at 0 and Newtonsoft.Json at 1.
 */
namespace UiPath.CodeGenerator.Annotations.Common
{
    enum CSharpJsonLibrary
    {
        SystemTextJson,
        NewtonsoftJson
    }
}
