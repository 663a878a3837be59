/*
 * Keeps a registry of providers keyed by provider type and answers queries against it for
 * expression previews, autocompletion, expression providers, activity categories, context and
 * scenario definitions, and project resource factories. LoadProviders fills the registry: it adds
 * the default context, then instantiates each descriptor that a ".Design" assembly names through a
 * "Business" PackageDescriptorAttribute. It registers that descriptor's provider collections and
 * single instances, then raises ProvidersLoaded. Until LoadProviders runs, queries see only custom
 * providers. Failures in package code are traced and swallowed, and loading moves on to the next
 * category or assembly. Tokenizing is delegated to the tokenizer and numeric validation to the
 * validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReflectionMagic;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Models;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class ExpressionService : IExpressionService, IProjectResourceActionFactoriesProvider
    {
        private readonly IExpressionTokenizer _tokenizer;
        private readonly IExpressionValidator _validator;
        /// <summary>
        /// Maps the registration key, not necessarily the runtime type, to its instances in
        /// registration order. Entries are only ever added, so each LoadProviders call appends to
        /// what is already there, including another default context.
        /// </summary>
        private readonly Dictionary<Type, List<object>> _providersMap = new Dictionary<Type, List<object>>();

        /// <summary>Raised when LoadProviders has registered the providers of the loaded packages.</summary>
        public event EventHandler ProvidersLoaded;

        public ExpressionService(IExpressionTokenizer tokenizer, IExpressionValidator validator)
        {
            _tokenizer = tokenizer;
            _validator = validator;
        }

        /// <summary>
        /// Returns null rather than an empty sequence on a null expression or on any exception
        /// while tokenizing or building the expression.
        /// </summary>
        public IEnumerable<ExpressionPreview> GetPreviewsFor(string expression, IReadOnlyDictionary<string, Type> context, string expressionType = null)
        {
            if (expression == null)
                return null;

            try
            {
                var tokens = _tokenizer.GetIdentifierAndLiteralList(expression, context);
                // Tokens pass through the SimpleStringFormat conversion before the expression is
                // built. GetTokenizedExpression does not do this, and this method also does not
                // infer a type from a lone argument token.
                var convertedTokens = SimpleStringFormat.ConvertSimpleStringFormatToSingleToken(tokens.ToArray());
                var expr = new UiPathExpressionImplementation(convertedTokens, expression)
                {
                    ExpressionType = expressionType
                };

                // The returned sequence is lazy, so providers run only when the caller enumerates,
                // outside this try. PreviewExtensions catches their exceptions one by one.
                return PreviewExtensions.GetPreviewsFor(GetExpressionPreviewProviders(), expr, context);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void LoadProviders(IAssemblyContainer assemblyContainer)
        {
            // A null container returns before the defaults are registered and before
            // ProvidersLoaded is raised.
            if (assemblyContainer == null)
            {
                return;
            }

            RegisterDefaultProviders();

            foreach (var assemblyInfo in assemblyContainer.Assemblies)
            {
                if (!assemblyInfo.Name.EndsWith(".Design"))
                    continue;

                // Reading the attribute, resolving the type and constructing the instance share
                // one try. Any failure is traced and leaves descriptor null. The `as` cast also
                // yields null for a type that does not derive from BusinessPackageDescriptorBase,
                // and either way the assembly is skipped.
                BusinessPackageDescriptorBase descriptor = null;
                try
                {
                    var packageDescriptorType = GetPackageDescriptorType(assemblyInfo);
                    if (packageDescriptorType != null)
                    {
                        var packageDescriptorTypeInfo = assemblyInfo.Assembly?.GetType(packageDescriptorType);
                        if (packageDescriptorTypeInfo != null)
                        {
                            descriptor = Activator.CreateInstance(packageDescriptorTypeInfo) as BusinessPackageDescriptorBase;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }

                if (descriptor == null)
                    continue;

                // Each property read is wrapped in a lambda so that the getter runs inside the
                // helper's try. A throwing getter then loses only that one category, not the rest
                // of the descriptor.
                TryRegisterProviderCollection(() => descriptor.AutoCompleteServices);
                TryRegisterProviderCollection(() => descriptor.ExpressionPreviewProviders);
                TryRegisterProviderCollection(() => descriptor.ExpressionProviders);
                TryRegisterProviderCollection(() => descriptor.InjectedActionsServices);
                // Single instances are registered under the property's declared type, which is
                // what GetProviders<T> looks up.
                TryRegisterProviderInstance(() => descriptor.PackageInfoService);
                TryRegisterProviderInstance(() => descriptor.WorkbookService);
                TryRegisterProviderCollection(() => descriptor.ContextDefinitions);
                TryRegisterProviderCollection(() => descriptor.ScenarioDefinitions);

                var extendedBusinessPackageDescriptor = descriptor as IObjectExtensibility;
                // Descriptors with a null or empty Repository contribute nothing beyond their
                // typed properties.
                if (extendedBusinessPackageDescriptor?.Repository?.Count > 0)
                {
                    TryRegisterProviderCollectionFromExtendedSource((Dictionary<string, object>)extendedBusinessPackageDescriptor.Repository);
                }
            }

            // Raised once per call, after all assemblies are processed, even when nothing was
            // registered.
            ProvidersLoaded?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<T> GetProviders<T>()
        {
            // An unknown type yields an empty sequence. Cast<T> is lazy, so an instance registered
            // under typeof(T) that is not a T fails only when the result is enumerated.
            return !_providersMap.ContainsKey(typeof(T)) || _providersMap[typeof(T)] == null
                ? Enumerable.Empty<T>()
                : _providersMap[typeof(T)].Cast<T>();
        }

        public IEnumerable<ExpressionProvider> GetExpressionProvidersFor(ExpressionContext container)
        {
            // A provider whose Supports throws is traced and treated as not supporting the
            // context.
            return GetProviders<ExpressionProvider>().Where(p =>
            {
                try { return p.Supports(container); }
                catch (Exception ex) { ex.Trace(); }

                return false;
            });
        }

        public IEnumerable<ActivityCategory> GetActivityCategories()
        {
            return GetProviders<PackageInfoService>().SelectMany(pi =>
            {
                // Keeps only categories whose Id contains at least one '/'. For example, "A/B"
                // splits into 2 parts and is kept, while "A" gives 1 and is dropped. Null
                // services, lists, categories and Ids fall out through the null-conditional chain.
                try { return pi?.ActivityCategories?.Where(ac => ac?.Id?.Split('/').Length > 1) ?? Enumerable.Empty<ActivityCategory>(); }
                catch (Exception ex) { ex.Trace(); }

                return Enumerable.Empty<ActivityCategory>();
            });
        }

        public IEnumerable<ExpressionPreviewProvider> GetExpressionPreviewProviders()
        {
            return GetProviders<ExpressionPreviewProvider>();
        }

        public IEnumerable<AutoCompleteService> GetAutoCompleteProvidersFor(Type autoCompleteType)
        {
            return GetProviders<AutoCompleteService>().Where(p =>
            {
                try { return p.IsTypeSupported(autoCompleteType); }
                catch (Exception ex) { ex.Trace(); }

                return false;
            });
        }

        public IEnumerable<ContextDefinition> GetContextDefinitions()
        {
            return GetProviders<ContextDefinition>();
        }

        public IEnumerable<ScenarioDefinition> GetScenarioDefinitions()
        {
            return GetProviders<ScenarioDefinition>();
        }

        public IEnumerable<ProjectResourceActionFactory> GetProjectResourceFactories()
        {
            return GetProviders<ProjectResourceActionFactory>();
        }

        public UiPathExpression GetTokenizedExpression(string expression, IReadOnlyDictionary<string, Type> context,
            string expressionType)
        {
            // A null token list returns null. Unlike GetPreviewsFor, exceptions from the tokenizer
            // propagate to the caller.
            var result = _tokenizer.GetIdentifierAndLiteralList(expression, context);

            if (result == null)
            {
                return null;
            }

            var flatExpressionTokens = result.ToArray();

            // With no type given and exactly one activity-argument token, the token's type becomes
            // the expression type as an assembly-qualified name. In every other case
            // expressionType stays as passed, possibly null.
            if (expressionType == null && flatExpressionTokens.Length == 1 && flatExpressionTokens[0].Type == TokenType.ActivityArgument)
            {
                var type = flatExpressionTokens[0].ExpressionType;
                if (type != null)
                {
                    expressionType = type.AssemblyQualifiedName;
                }
            }

            var tokenizedExpression = new UiPathExpressionImplementation(flatExpressionTokens, expression)
            {
                ExpressionType = expressionType
            };
            return tokenizedExpression;
        }

        /// <summary>
        /// Only the instance is null-checked. providerType becomes the dictionary key, and
        /// Dictionary rejects a null key.
        /// </summary>
        public void RegisterCustomProvider(Type providerType, object provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            RegisterProvider(providerType, provider);
        }

        private void TryRegisterProviderCollectionFromExtendedSource(Dictionary<string, object> extendedProperties)
        {
            foreach (var extendedProperty in extendedProperties)
            {
                // Only the exact, case-sensitive key "BusinessResourceFactories" is read; other
                // keys are ignored. Each factory is wrapped by CreateActionFactory and registered
                // under ProjectResourceActionFactory, which is what GetProjectResourceFactories
                // returns.
                if (extendedProperty.Key.Equals("BusinessResourceFactories"))
                {
                    if (extendedProperty.Value is IEnumerable<ResourceActionFactory> bprjFactories)
                    {
                        foreach (var factory in bprjFactories)
                        {
                            RegisterProvider(typeof(ProjectResourceActionFactory), ProjectResourceActionFactory.CreateActionFactory(factory));
                        }
                        // Without this continue, a sequence matching both type patterns would
                        // reach the second branch as well and be registered twice.
                        continue;
                    }

                    // This is the fallback for loosely typed collections; elements that are not
                    // ResourceActionFactory are skipped silently.
                    if (extendedProperty.Value is IEnumerable<object> objFactories)
                    {
                        foreach (var objFactory in objFactories)
                        {
                            if (objFactory is ResourceActionFactory factory)
                            {
                                RegisterProvider(typeof(ProjectResourceActionFactory), ProjectResourceActionFactory.CreateActionFactory(factory));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sequence is enumerated inside the try. If it throws partway, the providers
        /// registered before the failure stay registered.
        /// </summary>
        private void TryRegisterProviderCollection<T>(Func<IEnumerable<T>> providerInstancesFunc)
        {
            if (providerInstancesFunc == null)
            {
                return;
            }

            try
            {
                var providers = providerInstancesFunc.Invoke();
                if (providers == null)
                {
                    return;
                }

                foreach (var provider in providers)
                {
                    RegisterProvider(typeof(T), provider);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Registers under T, the getter's static return type, not under the instance's runtime
        /// type.
        /// </summary>
        private void TryRegisterProviderInstance<T>(Func<T> providerInstanceFunc)
        {
            if (providerInstanceFunc == null)
            {
                return;
            }

            try
            {
                var provider = providerInstanceFunc.Invoke();
                if (provider == null)
                {
                    return;
                }

                RegisterProvider(typeof(T), provider);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private void RegisterProvider(Type providerType, object providerInstance)
        {
            if (!_providersMap.ContainsKey(providerType))
            {
                _providersMap.Add(providerType, new List<object>());
            }

            _providersMap[providerType].Add(providerInstance);
        }

        private void RegisterDefaultProviders()
        {
            RegisterProvider(typeof(ContextDefinition), new BusinessSequenceContext(_tokenizer));
        }

        private static string GetPackageDescriptorType(IAssemblyInfo assemblyInfo)
        {
            // The attribute is matched by full type name and read through ReflectionMagic's
            // AsDynamic, so its type is never referenced directly. The first one whose ProfileKey
            // is "Business" wins, and an assembly with none returns null.
            foreach (var attr in assemblyInfo.AssemblyAttributes.Where(attr => attr.GetType().FullName == "UiPath.Shared.Activities.PackageDescriptorAttribute"))
            {
                dynamic attrAsDynamic = attr.AsDynamic();

                if (attrAsDynamic.ProfileKey == "Business")
                {
                    return attrAsDynamic.DescriptorTypeFullName;
                }
            }

            return null;
        }

        /// <summary>
        /// Only numeric validation is delegated; ignoreType defaults to true.
        /// </summary>
        public bool Validate(string result, object editingContext, out IEnumerable<string> errors, bool ignoreType = true)
        {
            return _validator.ValidateNumericExpression(result, editingContext, out errors, ignoreType);
        }
    }
}
