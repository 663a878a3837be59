/*
 * Makes generated custom-entity types available to the workflow designer. An in-memory immutable
 * store, keyed by entity key name, caches compiled assemblies. On a miss,
 * GenerateCustomTypeInternal asks the generator to build and load an assembly, records it and
 * passes the result to the assembly manager. Callers then either receive the type through a
 * callback, retarget a property's out argument to that type, or morph an activity into the same
 * generic activity closed over that type. TryGetExistingCustomType only looks up, checking the
 * store and then the generator's repository, and never builds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.StudioCommon.CustomEntities;
using System.Linq;
using System.ComponentModel.Design;
using System.Activities.DesignViewModels;
using UiPath.Studio.Plugin.Workflow.Extensions;
using ReflectionMagic;
using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    internal class CustomTypesService : ICustomTypesService
    {
        private readonly IProjectWrapper _projectWrapper;
        private readonly IJitAssemblyManager _assemblyManager;
        private readonly ICustomTypesGenerator _customTypesGenerator;
        private readonly IActivityTypeMorphingService _activityTypeMorphingService;
        /// <summary>
        /// Replaced wholesale through SetItem rather than mutated in place; keyed by
        /// EntitiesKey.Name only, so two keys with the same Name share one entry.
        /// </summary>
        private ImmutableDictionary<string, CustomTypesAssembly> _store = ImmutableDictionary.Create<string, CustomTypesAssembly>();

        public CustomTypesService(
            ICustomTypesGenerator customTypesGenerator,
            IJitAssemblyManager assemblyManager,
            IProjectWrapper projectWrapper,
            IActivityTypeMorphingService activityTypeMorphingService)
        {
            _customTypesGenerator = customTypesGenerator;
            _assemblyManager = assemblyManager;
            _projectWrapper = projectWrapper;
            _activityTypeMorphingService = activityTypeMorphingService;
        }
        
        /// <summary>
        /// For an assembly not yet in the store, Process runs twice: once inside
        /// GenerateCustomTypeInternal and again here, unconditionally, before the callback receives
        /// the type.
        /// </summary>
        public async ValueTask GenerateCustomTypeAsync(CustomTypeGenerateArgs args, Func<Type, ValueTask> asyncCallback)
        {
            GenerateTypeResult typeResult = await GenerateCustomTypeInternal(args);
            await _assemblyManager.Process(typeResult);
            await asyncCallback(typeResult.GeneratedType);
        }

        public bool TryGetExistingCustomType(TryGetCustomTypeArgs args, out Type type)
        {
            type = null;
            // Check the existing store
            if (!_store.TryGetValue(args.EntitiesKey.Name, out var customTypesAssembly) //check the memory store, then...
                && !_customTypesGenerator.GetJitAssembly(args.EntitiesKey, out customTypesAssembly)) //check the jit repository
            {
                return false;
            }

            // Assemblies found only in the repository are not copied into _store, so a later
            // GenerateCustomTypeInternal call with the same key name still builds a new one.
            type = GetEntityType(customTypesAssembly, args.CustomTypeName);
            return true;
        }

        /// <summary>
        /// Rebuilds the activity as its own generic type definition closed over targetType, e.g.
        /// Foo&lt;object&gt; becomes Foo&lt;Order&gt;; GetGenericTypeDefinition throws if the
        /// original activity type is not generic.
        /// </summary>
        private void MorphActivity(ModelItem activity, Type targetType)
        {
            _activityTypeMorphingService.MorphModelItem(
                activity,
                targetType,
                (originalActivity, typeArgument) => Activator.CreateInstance(originalActivity.GetType().GetGenericTypeDefinition().MakeGenericType(typeArgument)) as Activity,
                null);
        }

        private async ValueTask<GenerateTypeResult> GenerateCustomTypeInternal(CustomTypeGenerateArgs args)
        {
            // Reuses the stored assembly for this key name, or builds one and records it.
            bool found = _store.TryGetValue(args.EntitiesKey.Name, out var oldStored);
            if (!found)
            {
                oldStored = await _customTypesGenerator.BuildDynamicEntityAssembly(args);
                _store = _store.SetItem(args.EntitiesKey.Name, oldStored);
            }
            Type generatedType = GetEntityType(oldStored, args.CustomTypeName);
            // StaleAssembly is always null here; NewAssembly is the cached or newly built
            // assembly.
            var typeResult = new GenerateTypeResult(generatedType, null, oldStored);
            // Only freshly built assemblies reach the assembly manager from this method.
            if (!found)
            {
                await _assemblyManager.Process(typeResult);
            }
            return typeResult;
        }

        public async ValueTask UseCustomTypeAsync(UseCustomTypePropertyArgs args)
        {
            var result = await GenerateCustomTypeInternal(args);
            var newAssembly = result.NewAssembly;

            // Resolves the type again from the same assembly, which gives the same type as
            // result.GeneratedType.
            var generatedType = GetEntityType(newAssembly, args.CustomTypeName);
            var designOutArgument = await GetOutArgument(args);
            await ChangeOutArgumentTypeAsync(designOutArgument, generatedType);
        }

        public async ValueTask UseCustomTypeAsync(UseCustomTypeActivityArgs args)
        {
            var result = await GenerateCustomTypeInternal(args);
            var newAssembly = result.NewAssembly;

            var generatedType = GetEntityType(newAssembly, args.CustomTypeName);
            MorphActivity(args.ViewModel.ModelItem, generatedType);
        }

        /// <summary>
        /// Matches on the simple Name among exported types, so the first match wins if two
        /// namespaces export the same name; throws instead of returning null.
        /// </summary>
        private static Type GetEntityType(CustomTypesAssembly storeValue, string customTypeName)
        {
            if (storeValue == null)
            {
                throw new ArgumentNullException(nameof(storeValue));
            }
            Type entityType = storeValue.Assembly.GetExportedTypes().FirstOrDefault(x => x.Name == customTypeName);
            if (entityType != null)
            {
                return entityType;
            }
            throw new KeyNotFoundException($"Type not found in entities assembly: {customTypeName}");
        }

        /// <summary>
        /// The design property's inner Property is read through a dynamic wrapper; only
        /// DesignOutArgument properties are accepted, anything else throws NotSupportedException.
        /// </summary>
        private static async ValueTask<DesignOutArgument> GetOutArgument(UseCustomTypePropertyArgs args)
        {
            var designProperty = await args.ViewModel.GetPropertyByNameAsync(args.PropertyName);
            if (designProperty == null)
            {
                throw new KeyNotFoundException($"Property not found: {args.PropertyName}");
            }
            if (designProperty.AsDynamic().Property is DesignOutArgument designOutArgument)
            {
                return designOutArgument;
            }
            throw new NotSupportedException("Expected DesignOutArgument");
        }

        /// <summary>
        /// With no existing value a blank OutArgument of the new type is created; otherwise the
        /// bound expression text is kept and rebuilt against the new type through
        /// CreateOutArgument, invoked by reflection because the type is known only at runtime.
        /// Completes synchronously.
        /// </summary>
        private ValueTask ChangeOutArgumentTypeAsync(DesignOutArgument designOutArgument, Type entityType)
        {
            if (designOutArgument.Value == null)
            {
                var type = typeof(OutArgument<>).MakeGenericType(entityType);
                designOutArgument.Value = Activator.CreateInstance(type) as OutArgument;
            }
            else
            {
                var expression = designOutArgument.Value.Expression.GetExpressionString();
                // The lookup depends on the exact method name and on NonPublic instance binding;
                // renaming CreateOutArgument or making it static leaves method null.
                var method = GetType().GetMethod(nameof(CreateOutArgument), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var genericMethod = method.MakeGenericMethod(entityType);
                designOutArgument.Value = genericMethod.Invoke(this, new object[] { expression }) as OutArgument;
            }
            return default;
        }

        /// <summary>
        /// A null expression yields an unbound argument; otherwise the expression becomes a
        /// reference activity in the project's expression language.
        /// </summary>
        private OutArgument CreateOutArgument<T>(string expression)
        {
            if (expression == null)
            {
                return new OutArgument<T>();
            }

            Activity<Location<T>> activity;
            // Any language other than C# falls back to a Visual Basic reference.
            if (_projectWrapper.GetExpressionLanguage() is UiPath.Project.ExpressionLanguage.CSharp)
            {
                activity = new Microsoft.CSharp.Activities.CSharpReference<T>(expression);
            }
            else
            {
                activity = new Microsoft.VisualBasic.Activities.VisualBasicReference<T>(expression);
            }
            return new OutArgument<T>(activity);
        }
    }
}
