using System;
using System.IO;
using System.Reflection;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Accepts a plugin file only when it exists and is a managed assembly.
    /// </summary>
    public class AssemblyValidator
    {
        public bool IsValid(string assemblyFile, out string error)
        {
            error = null;
            if (!File.Exists(assemblyFile))
            {
                error = $"Plugin file '{assemblyFile}' was not found.";
                return false;
            }

            try
            {
                AssemblyName.GetAssemblyName(assemblyFile);
                return true;
            }
            catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException)
            {
                error = $"Plugin file '{assemblyFile}' is not a valid assembly: {ex.Message}";
                return false;
            }
        }
    }
}
