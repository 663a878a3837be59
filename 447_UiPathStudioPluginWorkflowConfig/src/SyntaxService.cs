using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;
using ActiproSoftware.Text.Languages.VB.Implementation;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The code editors' languages of the workflow domain (Visual Basic and C#), each made once, on first use,
    /// with a project assembly (its service) that references the project's assemblies; adding or removing
    /// assemblies updates the languages made so far and tells the listeners.
    /// </summary>
    public class SyntaxService : ISyntaxService
    {
        private const string ProjectAssemblyName = "Project";

        private readonly object _lock = new object();
        private readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>(StringComparer.Ordinal);
        private readonly Dictionary<ExpressionLanguage, Lazy<Task<ISyntaxLanguage>>> _languages = new Dictionary<ExpressionLanguage, Lazy<Task<ISyntaxLanguage>>>();

        public event EventHandler AssemblyPublishedChanged;

        public event EventHandler AssemblyPublishedAdded;

        public event EventHandler AssemblyPublishedRemoved;

        public IEnumerable<IBinaryAssembly> ProjectAssemblies
        {
            get
            {
                lock (_lock)
                {
                    return _assemblies.Values.Select(assembly => (IBinaryAssembly)new BinaryAssembly(assembly.GetName().Name, assembly.IsDynamic ? null : assembly.Location)).ToList();
                }
            }
        }

        public Task<ISyntaxLanguage> GetLanguageAsync(ExpressionLanguage language) => GetLanguageBuilderAsync(language).Value;

        public Lazy<Task<ISyntaxLanguage>> GetLanguageBuilderAsync(ExpressionLanguage language)
        {
            lock (_lock)
            {
                if (!_languages.TryGetValue(language, out var builder))
                {
                    builder = new Lazy<Task<ISyntaxLanguage>>(() => Task.FromResult(CreateLanguage(language)));
                    _languages[language] = builder;
                }

                return builder;
            }
        }

        public bool IsAssemblyLoaded(string assemblyFullName)
        {
            lock (_lock)
            {
                return assemblyFullName != null && _assemblies.ContainsKey(assemblyFullName);
            }
        }

        public Task AddAssemblyReferences(IReadOnlyCollection<Assembly> assemblies)
        {
            lock (_lock)
            {
                foreach (var assembly in assemblies.Where(a => a != null && !_assemblies.ContainsKey(a.FullName)))
                {
                    _assemblies[assembly.FullName] = assembly;
                    foreach (var projectAssembly in CreatedProjectAssemblies())
                    {
                        projectAssembly.AssemblyReferences.Add(new AssemblyReference(assembly.GetName().Name));
                    }
                }
            }

            AssemblyPublishedChanged?.Invoke(this, EventArgs.Empty);
            AssemblyPublishedAdded?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>With refreshLanguages, the languages are made again on their next use (with the remaining references).</summary>
        public Task RemoveAssemblyReferences(IReadOnlyCollection<Assembly> assemblies, bool refreshLanguages)
        {
            lock (_lock)
            {
                var names = new HashSet<string>(assemblies.Where(a => a != null && _assemblies.Remove(a.FullName)).Select(a => a.GetName().Name));
                if (refreshLanguages)
                {
                    _languages.Clear();
                }
                else
                {
                    foreach (var projectAssembly in CreatedProjectAssemblies())
                    {
                        foreach (var reference in projectAssembly.AssemblyReferences.Where(r => names.Contains(r.Name)).ToList())
                        {
                            projectAssembly.AssemblyReferences.Remove(reference);
                        }
                    }
                }
            }

            AssemblyPublishedChanged?.Invoke(this, EventArgs.Empty);
            AssemblyPublishedRemoved?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        private ISyntaxLanguage CreateLanguage(ExpressionLanguage language)
        {
            ISyntaxLanguage syntaxLanguage = language == ExpressionLanguage.VisualBasic
                ? new VBSyntaxLanguage()
                : new ActiproSoftware.Text.Implementation.SyntaxLanguage(language.ToString());
            var projectAssembly = new ProjectAssembly(ProjectAssemblyName);
            lock (_lock)
            {
                foreach (var assembly in _assemblies.Values)
                {
                    projectAssembly.AssemblyReferences.Add(new AssemblyReference(assembly.GetName().Name));
                }
            }

            syntaxLanguage.RegisterService<IProjectAssembly>(projectAssembly);
            return syntaxLanguage;
        }

        /// <summary>The project assemblies of the languages made so far (under the lock).</summary>
        private IEnumerable<IProjectAssembly> CreatedProjectAssemblies()
            => _languages.Values
                .Where(builder => builder.IsValueCreated && builder.Value.IsCompleted)
                .Select(builder => builder.Value.Result.GetService<IProjectAssembly>())
                .Where(projectAssembly => projectAssembly != null)
                .ToList();

        private sealed class BinaryAssembly : IBinaryAssembly
        {
            public BinaryAssembly(string name, string location)
            {
                Name = name;
                Location = location;
            }

            public string Name { get; }

            public string Location { get; }
        }

        private sealed class ProjectAssembly : IProjectAssembly
        {
            public ProjectAssembly(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public ICollection<IAssemblyReference> AssemblyReferences { get; } = new List<IAssemblyReference>();

            public SourceFileCollection SourceFiles { get; } = new SourceFileCollection();
        }
    }
}
