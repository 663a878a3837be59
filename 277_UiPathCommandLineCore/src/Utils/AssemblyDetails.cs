/*
 * Reads this assembly's informational version on first use and caches it in a static field for
 * later calls.
 */
using System.Linq;
using System.Reflection;

namespace UiPath.CommandLine.Core.Utils
{
    static class AssemblyDetails
    {
        private static string _productVersion;

        public static string GetProductVersion()
        {
            if (_productVersion == null)
            {
                // Single throws unless the assembly carries exactly one
                // AssemblyInformationalVersionAttribute.
                _productVersion = Assembly.GetExecutingAssembly()
                                      .GetCustomAttributes(
                                          typeof(AssemblyInformationalVersionAttribute), true)
                                      .Cast<AssemblyInformationalVersionAttribute>()
                                      .Single()
                                      .InformationalVersion;
            }
            return _productVersion;
        }
    }
}
