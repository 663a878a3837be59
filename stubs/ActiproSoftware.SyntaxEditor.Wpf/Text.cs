// Stand-in for the commercial editor's text model and its .NET / Visual Basic language add-ons: a language keeps
// its services and project assembly; a project assembly keeps its name and assembly references.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text
{
    public interface ITextDocument
    {
        ISyntaxLanguage Language { get; set; }

        string Text { get; set; }

        /// <summary>The file the document was loaded from or saved to (null if none).</summary>
        string FileName { get; }

        /// <summary>The document's text as it is now.</summary>
        ITextSnapshot CurrentSnapshot { get; }
    }

    public interface ISyntaxLanguage
    {
        void RegisterService<T>(T service) where T : class;

        T GetService<T>() where T : class;

        /// <summary>Removes the service registered for T.</summary>
        void UnregisterService<T>() where T : class;
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IAssemblyReference
    {
        string Name { get; }
    }

    public interface IProjectAssembly
    {
        string Name { get; }

        ICollection<IAssemblyReference> AssemblyReferences { get; }

        SourceFileCollection SourceFiles { get; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    public class AssemblyReference : IAssemblyReference
    {
        public AssemblyReference(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public void RegisterService<T>(T service) where T : class
        {
            if (service == null)
                _services.Remove(typeof(T));
            else
                _services[typeof(T)] = service;
        }

        public void UnregisterService<T>() where T : class => _services.Remove(typeof(T));

        public T GetService<T>() where T : class
        {
            return _services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    public abstract class DotNetSyntaxLanguage : SyntaxLanguage
    {
        private readonly List<IProjectAssembly> _projectAssemblies = new List<IProjectAssembly>();

        protected DotNetSyntaxLanguage(string key) : base(key)
        {
        }

        public IEnumerable<IProjectAssembly> ProjectAssemblies => _projectAssemblies;

        public void RegisterProjectAssembly(IProjectAssembly projectAssembly)
        {
            if (projectAssembly == null)
                throw new ArgumentNullException(nameof(projectAssembly));
            _projectAssemblies.Add(projectAssembly);
        }
    }
}

namespace ActiproSoftware.Text.Languages.VB.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Text.Languages.DotNet.Reflection;

    public class VBSyntaxLanguage : DotNetSyntaxLanguage
    {
        public VBSyntaxLanguage() : base("VB")
        {
        }
    }

    public class VBProjectAssembly : IProjectAssembly
    {
        public VBProjectAssembly(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ICollection<IAssemblyReference> AssemblyReferences { get; } = new List<IAssemblyReference>();

        public SourceFileCollection SourceFiles { get; } = new SourceFileCollection();
    }

    /// <summary>The language's completion service: no completion here.</summary>
    public class VBCompletionProvider
    {
    }
}
