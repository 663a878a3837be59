/*
 * Reports the folder that contains the executing assembly, using a path computed once in the
 * static constructor and shared by every instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    [ExcludeFromCodeCoverage]
    internal class AppLocationProvider : IAppLocationProvider
    {
        public string AppLocation { get => ExecutingAssemblyDirectory; }

        private static string ExecutingAssemblyDirectory { get; }

        static AppLocationProvider()
        {
            ExecutingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
