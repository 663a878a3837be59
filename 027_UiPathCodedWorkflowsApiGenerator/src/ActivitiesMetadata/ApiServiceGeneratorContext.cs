/*
 * Builds the shared state for API generation from a set of loaded assemblies. The constructor
 * picks an activities assembly, reads its activity metadata and pairs each activity with a
 * view-model type. It then turns each pair into method metadata and registers it by name.
 * Registering a method caches a C# type-syntax string for its return and parameter types, passing
 * this context to ToCSharpTypeSyntax. Namespaces and assemblies collected through AddReference
 * build up in two dictionaries, which WorkflowActivityBuilderService reads when it sets XAML
 * imports and references.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Activities.Expressions;
using System.Reflection;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.Activities.Contracts;
using CSharpSyntaxFactory = Microsoft.CodeAnalysis.CSharp.SyntaxFactory;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using System.Activities.ViewModels;
using UiPath.CodedWorkflows;

namespace UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata
{
    public class ApiServiceGeneratorContext : IApiServiceGeneratorContext
    {
        /// <summary>
        /// Keyed by namespace text, so each namespace yields at most one using directive.
        /// </summary>
        private readonly Dictionary<string, UsingDirectiveSyntax> _usings = new();
        /// <summary>
        /// Keyed by assembly full name, so each assembly is referenced once.
        /// </summary>
        private readonly Dictionary<string, AssemblyReference> _assemblyReferences = new();

        private readonly Assembly[] _loadedAssemblies;
        /// <summary>
        /// Cache from Type to its generated C# type-syntax string, filled by RegisterType and
        /// GetTypeSyntaxName.
        /// </summary>
        private readonly Dictionary<Type, string> _registeredTypes = new();
        /// <summary>
        /// Keyed by method name; the first method registered under a name wins.
        /// </summary>
        private readonly Dictionary<string, MethodMetadata> _serviceMethods = new();
        /// <summary>
        /// Stays unset when the package name cannot be extracted, because initialization returns
        /// before assigning it.
        /// </summary>
        private List<(ActivityInformation, Type)> _activities;

        private string _packageName;
        private string _assemblyName;

        public ApiServiceGeneratorContext(Assembly[] assemblies)
        {
            _loadedAssemblies = assemblies;
            InitializeActivityInformation();
        }
        private void InitializeActivityInformation()
        {
            // Takes the first assembly named like "UiPath.Foo.Activities";
            // "UiPath.Foo.Activities.Design" does not match because it ends in ".Design".
            var assemblyLoaded = _loadedAssemblies.Where(a => a.GetName().Name?.StartsWith("UiPath") == true &&
                                                              a.GetName().Name?.EndsWith(".Activities") == true).FirstOrDefault();
            _assemblyName = assemblyLoaded.GetName().Name;
            // If no package name can be derived, initialization stops here and the context holds
            // no methods.
            if (!AssemblyUtils.TryExtractPackageName(_assemblyName, out _packageName))
            {
                return;
            }

            var information = ActivitiesMetadataReader.ParseActivityMetadataJson(assemblyLoaded);
            _activities = FindValidActivities(information);

            foreach (var valueTuple in _activities)
            {
                var activityInformation = valueTuple.Item1;
                var viewModelType = valueTuple.Item2;

                var method = MethodInformationBuilderService.GenerateMethodInformation(activityInformation,
                    viewModelType);

                // A null result means the activity could not be described as a method, so it is
                // skipped rather than registered.
                if (method == null)
                {
                    continue;
                }

                RegisterMethod(method);
            }
        }

        public Dictionary<string, UsingDirectiveSyntax> Usings => _usings;
        public Dictionary<string, AssemblyReference> AssemblyReferences => _assemblyReferences;

        public Assembly[] LoadedAssemblies => _loadedAssemblies;

        public string PackageName => _packageName;

        public string AssemblyName => _assemblyName;
        /// <summary>
        /// A duplicate method name is ignored outright, so the later entry's types are not
        /// registered either.
        /// </summary>
        public void RegisterMethod(MethodMetadata methodMetadata)
        {
            if (_serviceMethods.ContainsKey(methodMetadata.MethodName))
            {
                return;
            }

            _serviceMethods.Add(methodMetadata.MethodName, methodMetadata);

            // The return parameter may be null; RegisterType returns early for it.
            RegisterType(methodMetadata.ReturnParameter);

            foreach (var param in methodMetadata.Parameters)
            {
                RegisterType(param);
            }
        }

        public List<MethodMetadata> GetMethodsMetadata()
        {
            return _serviceMethods.Values.ToList();
        }

        /// <summary>
        /// Each Type is converted to syntax once; later parameters of the same Type reuse the
        /// cached string.
        /// </summary>
        private void RegisterType(ParameterMetadata parameter)
        {
            if (parameter == null)
            {
                return;
            }

            if (_registeredTypes.ContainsKey(parameter.Type))
            {
                return;
            }

            var typeSyntax = parameter.Type.ToCSharpTypeSyntax(this);
            _registeredTypes.Add(parameter.Type, typeSyntax);
        }

        public void AddReference(Type type, bool skipAssemblyReference = false)
        {
            // Using directives are deduplicated by namespace. The type's assembly is still
            // added when it differs from those already referenced.
            if (!_usings.ContainsKey(type.Namespace))
            {
                var nameSyntax = CSharpSyntaxFactory.ParseName(type.Namespace);
                var syntax = CSharpSyntaxFactory.UsingDirective(nameSyntax);

                _usings.Add(type.Namespace, syntax);
            }

            var assembly = type.Assembly;
            if (!_assemblyReferences.ContainsKey(assembly.FullName) && !skipAssemblyReference)
            {
                _assemblyReferences.Add(assembly.FullName, assembly);
            }
        }

        /// <summary>
        /// Only looks up the cache and never converts, so a type not yet registered returns false.
        /// </summary>
        public bool TryGetTypeSyntax(Type type, out string typeSyntax)
        {
            typeSyntax = null;
            if (type == null)
            {
                return false;
            }
            return _registeredTypes.TryGetValue(type, out typeSyntax);
        }

        /// <summary>
        /// Unlike TryGetTypeSyntax, a cache miss converts the type and stores the result before
        /// returning it.
        /// </summary>
        public string GetTypeSyntaxName(Type type)
        {
            if (type != null && _registeredTypes.TryGetValue(type, out var typeSyntax))
            {
                return typeSyntax;
            }

            var resultTypeSyntax = type.ToCSharpTypeSyntax(this);
            _registeredTypes.Add(type, resultTypeSyntax);
            return resultTypeSyntax;
        }

        /// <summary>
        /// Searches only assemblies whose names start with the chosen assembly name, which covers
        /// names such as "UiPath.Foo.Activities.Design". Each activity is first matched by its
        /// view-model type name. If that fails, its class is looked up by full name and the
        /// designer view model is taken from its attribute.
        /// </summary>
        private List<(ActivityInformation, Type)> FindValidActivities(UiPath.Studio.Workflow.Shared.ActivitiesMetadata.ActivitiesAssemblyInformation metadata)
        {
            var viewModelClassAttributes = new TypeCache(_loadedAssemblies.Where(l => l.GetName().Name.StartsWith(_assemblyName)), metadata.Activities.Select(a => a.ViewModelType).ToHashSet());
            var activityClassNames = new TypeCache(_loadedAssemblies.Where(l => l.GetName().Name.StartsWith(_assemblyName)), metadata.Activities.Where(a => !string.IsNullOrEmpty(a.FullName)).Select(a => a.FullName).ToHashSet());
            var validActivities = new List<(ActivityInformation, Type)>();
            foreach (var activity in metadata.Activities)
            {
                try
                {
                    // The fallback runs when the view-model type name is empty or not found among
                    // the cached types.
                    if (string.IsNullOrEmpty(activity.ViewModelType) || !viewModelClassAttributes.TryGetValue(activity.ViewModelType, out var viewModelActivityType))
                    {
                        if (string.IsNullOrEmpty(activity.FullName) || !activityClassNames.TryGetValue(activity.FullName, out var activityType))
                        {
                            continue;
                        }
                        viewModelActivityType = ViewModelClassAttribute.FindViewModelType(activityType, EditorType.Designer);
                        if (viewModelActivityType == null)
                        {
                            continue;
                        }
                    }
                    validActivities.Add((activity, viewModelActivityType));
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return validActivities;
        }
    }
}
