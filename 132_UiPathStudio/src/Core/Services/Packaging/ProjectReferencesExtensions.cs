using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Core.Services.Packaging
{
    public static class ProjectReferencesExtensions
    {
        /// <summary>The assemblies that the project can't reference: missing, or no .NET assembly.</summary>
        public static Task<IEnumerable<string>> CheckReferences(this IProject project, IEnumerable<string> assemblies, CancellationToken cancellationToken)
            => Task.Run(() => (IEnumerable<string>)assemblies.Where(assembly =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    AssemblyName.GetAssemblyName(assembly);
                    return false;
                }
                catch (Exception e) when (e is IOException || e is BadImageFormatException || e is ArgumentException)
                {
                    return true;
                }
            }).ToList(), cancellationToken);
    }
}
