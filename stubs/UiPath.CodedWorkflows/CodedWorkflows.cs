// Stand-in for the coded workflows runtime: only the types that the parts name.
using System;
using System.Collections.Generic;

namespace UiPath.CodedWorkflows
{
    /// <summary>What an activity package exports to coded workflows: namespaces and short-named types to import.</summary>
    public interface ICodedWorkflowsServiceRegistry
    {
        IEnumerable<string> AutoImportedNamespaces { get; }

        IDictionary<string, Type> AutoImportedTypes { get; }
    }

    /// <summary>Where a package's registry maps its services; the robot resolves them for the coded workflow.</summary>
    public interface ICodedWorkflowsServiceLocator
    {
        void RegisterType<TService, TImplementation>() where TImplementation : class, TService;

        /// <summary>Maps the service, with its lifetime: one instance for the workflow, or a new one each time.</summary>
        void RegisterType<TService, TImplementation>(CodeServiceRegistrationType registrationType) where TImplementation : class, TService;
    }

    /// <summary>The lifetime of a registered service.</summary>
    public enum CodeServiceRegistrationType
    {
        Singleton,
        Transient
    }

    /// <summary>Marks an assembly with the registry type that it exports.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CodedWorkflowsServiceRegistryAttribute : Attribute
    {
        public CodedWorkflowsServiceRegistryAttribute(Type registryType)
        {
            RegistryType = registryType;
        }

        public Type RegistryType { get; }
    }
}
