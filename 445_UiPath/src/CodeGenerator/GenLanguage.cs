/*
 * Enumerates the six languages the code generator distinguishes, with Cpp at 0.
 */
namespace UiPath.CodeGenerator
{
    public enum GenLanguage
    {
        Cpp,
        TypeScript,
        TypeScript_Old,
        Idl,
        Cs,
        Com
    }
}
