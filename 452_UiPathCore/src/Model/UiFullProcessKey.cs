/*
 * Pairs a process key with a version and prints them as "key:version", the same shape
 * UiRelease.GetPackageComposedKey builds.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Model
{
    public class UiFullProcessKey
    {
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
        public string ProcessKey { get; set; }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
        public string Version { get; set; }

        public UiFullProcessKey()
        { }

        public UiFullProcessKey(string processKey, string version)
        {
            ProcessKey = processKey;
            Version = version;
        }

        public override string ToString()
        {
            // Example: ("Invoices", "1.0.2") gives "Invoices:1.0.2"; null parts print as empty, so
            // a new instance from the parameterless constructor gives ":".
            return $"{ProcessKey}:{Version}";
        }
    }
}
