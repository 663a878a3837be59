using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using UiPath.Shared.Activities.Services;

namespace UiPath.MobileAutomation.Utils
{
    /// <summary>
    ///     Creates either a <see cref="CodeDomProvider" /> corresponding to the project language.
    /// </summary>
    internal static class CodeDomProviderFactory
    {
        public static CodeDomProvider GetCodeDomProvider()
        {
            // Any project language other than VisualBasic gets the C# provider.
            if (ArgumentFactoryHelper.ProjectLanguage == Language.VisualBasic)
                return new VBCodeProvider();

            return new CSharpCodeProvider();
        }
    }
}
