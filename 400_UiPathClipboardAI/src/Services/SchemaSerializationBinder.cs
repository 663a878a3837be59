/*
 * Newtonsoft type binder that writes only a type's short name with no assembly and resolves names
 * against four fixed assemblies. When reading, each assembly in order is checked first by full
 * name and then by matching the short name, and the first hit wins.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json.Serialization;
using Semver;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services
{
    internal class SchemaSerializationBinder : ISerializationBinder
    {
        /// <summary>
        /// The assemblies searched by BindToType, in search order.
        /// </summary>
        private readonly Assembly[] _assemblies;

        public SchemaSerializationBinder()
        {
            _assemblies = new[]
            {
                typeof(IndicateRequest).Assembly, 
                typeof(PasteClipboardAISchemaRequest).Assembly, 
                typeof(Schema).Assembly, 
                typeof(UiPath.UIAutomationNext.Activities.Design.Models.ActivityAttribute).Assembly
            };
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            foreach (var assembly in _assemblies)
            {
                try
                {
                    // The full-name lookup fails for the short names that BindToName writes, so
                    // the short-name scan is what matches those.
                    var type = assembly.GetType(typeName) ?? Array.Find(assembly.GetTypes(), t => t.Name == typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return null;
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            // Writing no assembly name and the bare type name is what makes BindToType's
            // short-name fallback necessary.
            typeName = serializedType.Name;
        }
    }
}
