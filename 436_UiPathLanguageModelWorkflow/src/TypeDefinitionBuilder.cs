/*
 * Renders a set of .NET types as compact C#-like declarations (classes, interfaces and enums with
 * their properties and selected methods), grouped by namespace into one string. The fluent
 * `With*`/`Include*` methods fill the starting type list and options; `Build` or
 * `BuildActivityDefinition` then flattens that list and renders it in rounds. Each round drains
 * `_types`. Rendering a member queues the types it references into `_types` for the next round,
 * and `_seenTypes` stops a type from being queued twice. Rendered text collects in
 * `_namespaceToTypesMap`, and together with the counters and generated helper classes this state
 * is never reset, so one instance serves a single build.
 */
using System.Activities;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using System.Data;
using System.Reflection;
using System.Text;
using AgileObjects.NetStandardPolyfills;
using AgileObjects.ReadableExpressions.Extensions;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Models;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.ComponentModel;
using System;
using System.Linq;
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow;

public class TypeDefinitionBuilder
{
    /// <summary>
    /// A type whose namespace starts with any of these prefixes is treated as framework code: it is
    /// not rendered, and properties that come from its interfaces are hidden.
    /// </summary>
    private static readonly string[] DefaultIgnoredNamespacePrefixes =
        new[]
        {
            nameof(System), 
            nameof(Newtonsoft), 
            nameof(Microsoft)
        };

    /// <summary>
    /// A namespace starting with one of these stays visible even when an ignored prefix also
    /// matches it. For example, `System.Net.Mail.MailMessage` is rendered, while `System.IO.Stream`
    /// is not.
    /// </summary>
    private static readonly string[] ExcludedFromIgnoreNamespacePrefixes =
        new[]
        {
            "System.Net.Mail"
        };

    /// <summary>
    /// The pair of constructor arguments, in this order, that an assembly-level attribute must
    /// carry for a `DataTable` subclass in that assembly to be accepted despite living under
    /// `System`.
    /// </summary>
    private static readonly string[] JitDataTableAsmCustomAttributesValues =
        new[] 
        {
            "GenerationKind",
            "DataTable"
        };

    public const string SystemNamespace = nameof(System);
    private const BindingFlags PublicFlags = BindingFlags.Instance | BindingFlags.Public;
    private const BindingFlags NonPublicFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Starts as public instance members only; `IncludeNonPublicProperties` widens it and
    /// `BuildActivityDefinition` resets it.
    /// </summary>
    private BindingFlags _bindingFlags = PublicFlags;
    /// <summary>
    /// Copied from the static defaults, so adding prefixes never changes the shared array.
    /// </summary>
    private readonly List<string> _ignoredNamespacePrefixes = new(DefaultIgnoredNamespacePrefixes);
    /// <summary>
    /// Work list of types still to render: filled by `WithTypes` and the `Include*` methods,
    /// flattened by `SimplifyTypes`, drained round by round in `BuildTypesDefintions`, and refilled
    /// by `AddTypeToQueueIfNeeded`.
    /// </summary>
    private readonly List<Type> _types = [];
    /// <summary>
    /// Namespace (empty string for types without one) mapped to the rendered declaration strings of
    /// that namespace, in the order they were rendered.
    /// </summary>
    private readonly Dictionary<string, List<string>> _namespaceToTypesMap = new();
    private bool _fullyQualifyNamespaces = true;
    /// <summary>
    /// Types already rendered or queued. `SimplifyTypes` stores types as they are, while
    /// `AddTypeToQueueIfNeeded` stores generic type definitions, so `Box&lt;A&gt;` and
    /// `Box&lt;B&gt;` count as one entry.
    /// </summary>
    private HashSet<Type> _seenTypes = [];
    internal const string SystemCollectionsNamespacePrefix = "System.Collections";

    /// <summary>
    /// Suffix counters for generated helper class names. They only ever increase, so each generated
    /// name is unique within this builder.
    /// </summary>
    private int _activityActionIndex = 1;
    private int _activityFuncIndex = 1;
    /// <summary>
    /// Helper classes produced for `ActivityAction`/`ActivityFunc` properties. Only
    /// `BuildActivityDefinition` emits them, as part of its dependencies.
    /// </summary>
    private List<string> _generatedAdditionalTypes = new List<string>();
    /// <summary>
    /// The default single-space separators keep the whole output on one line; pass a newline to get
    /// one member or type per line.
    /// </summary>
    private string _classMembersSeparator = " ";
    private string _typeDefSeparator = " ";
    private bool _wrapWithinNamespace = true;

    /// <summary>
    /// Adds to the default prefixes rather than replacing them.
    /// </summary>
    public TypeDefinitionBuilder WithIgnoredNamespacePrefixes(IEnumerable<string> namespacePrefixes)
    {
        _ignoredNamespacePrefixes.AddRange(namespacePrefixes);
        return this;
    }

    /// <summary>
    /// Appends to the work list; duplicates are removed later by `SimplifyTypes`.
    /// </summary>
    public TypeDefinitionBuilder WithTypes(IEnumerable<Type> types)
    {
        _types.AddRange(types);
        return this;
    }

    public TypeDefinitionBuilder WrapWithinNamespace(bool wrapWithinNamespace = true)
    {
        _wrapWithinNamespace = wrapWithinNamespace;
        return this;
    }

    public TypeDefinitionBuilder WithClassMembersSeparator(string classMembersSeparator)
    {
        _classMembersSeparator = classMembersSeparator;
        return this;
    }

    public TypeDefinitionBuilder WithTypeDefSeparator(string typeDefSeparator)
    {
        _typeDefSeparator = typeDefSeparator;
        return this;
    }

    public TypeDefinitionBuilder FullyQualifyNamespaces(bool fullyQualifyNamespaces = true)
    {
        _fullyQualifyNamespaces = fullyQualifyNamespaces;
        return this;
    }

    /// <summary>
    /// ORs non-public instance flags into the current flags, so the public flags stay set.
    /// </summary>
    public TypeDefinitionBuilder IncludeNonPublicProperties()
    {
        _bindingFlags |= NonPublicFlags;
        return this;
    }

    /// <summary>
    /// Adds the property types of public static properties of the types registered so far. Call it
    /// after `WithTypes`, because types added later are not scanned.
    /// </summary>
    public TypeDefinitionBuilder IncludeStaticMemberTypes()
    {
        // Snapshot, because `_types` grows inside the loop and enumerating a list while adding to
        // it would throw.
        var initialTypes = new List<Type>(_types);
        foreach (var type in initialTypes)
        {
            var properties = type.GetProperties(BindingFlags.Static | BindingFlags.Public);
            _types.AddRange(properties.Select(info => info.PropertyType));
        }

        return this;
    }

    /// <summary>
    /// `GetNestedTypes()` returns public nested types only. With `recursive`, the nested types of
    /// those nested types are added too, at every level.
    /// </summary>
    public TypeDefinitionBuilder IncludeNestedTypes(bool recursive = false)
    {
        var initialTypes = new List<Type>(_types);
        IncludeNestedTypesInternal(initialTypes, recursive);
        return this;
    }

    private void IncludeNestedTypesInternal(IEnumerable<Type> types, bool recursive)
    {
        foreach (var type in types)
        {
            var nestedTypes = type.GetNestedTypes();
            _types.AddRange(nestedTypes);
            if (recursive)
            {
                IncludeNestedTypesInternal(nestedTypes, true);
            }
        }
    }

    /// <summary>
    /// Number of extra dependency rounds after the starting types. Zero renders only the starting
    /// types; 2 allows up to 3 rounds in total.
    /// </summary>
    private int _maxDepth;

    public TypeDefinitionBuilder WithMaxDfsDepths(int maxDepth)
    {
        _maxDepth = maxDepth;
        return this;
    }

    /// <summary>
    /// Stays at its default in the plain `Build` path; only `BuildActivityDefinition` switches it,
    /// which enables the activity-specific filtering and replacements.
    /// </summary>
    private BuildMode _buildMode = default;

    /// <summary>
    /// Flattens the start list, renders all rounds, then joins the results per namespace. For
    /// example, `namespace MyApp { class Order { int Id; } }` is produced with the default
    /// separators. `TrimEnd` drops the trailing separator.
    /// </summary>
    public string Build()
    {
        SimplifyTypes();
        BuildTypesDefintions();

        var entireDefinition = new StringBuilder();
        foreach (var namespaceTypes in _namespaceToTypesMap)
        {
            var namespaceDefinition = namespaceTypes.Key;
            var typesInNamespace = namespaceTypes.Value;

            // Types without a namespace are never wrapped, even when wrapping is on.
            if (_wrapWithinNamespace && namespaceDefinition != string.Empty)
            {
                entireDefinition.Append("namespace ").Append(namespaceDefinition).Append(" { ");
                foreach (var typeInNamespace in typesInNamespace)
                {
                    entireDefinition.Append(typeInNamespace).Append(_typeDefSeparator);
                }

                entireDefinition.Append("} ");
            }
            else
            {
                foreach (var typeInNamespace in typesInNamespace)
                {
                    entireDefinition.Append(typeInNamespace).Append(_typeDefSeparator);
                }
            }
        }

        return entireDefinition.ToString().TrimEnd();
    }

    /// <summary>
    /// `IsSubclassOf` is false for `Activity` itself, so only derived activity types succeed.
    /// </summary>
    public ActivityDefinitionBuildResult BuildActivityDefinition(Type activityType)
    {
        if (!activityType.IsSubclassOf(typeof(Activity)))
        {
            return ActivityDefinitionBuildResult.FailureResult();
        }

        _buildMode = BuildMode.ActivityDefinition;
        _bindingFlags = PublicFlags;

        // Flattens any types given through `WithTypes` into the dependency queue before the
        // activity itself is rendered.
        SimplifyTypes();

        // Must follow `SimplifyTypes`, which replaces `_seenTypes`. Marking the activity as seen
        // keeps a property that refers back to it from queuing it as a dependency.
        _seenTypes.Add(activityType);
        BuildFromClass(activityType);
        // The activity is the first declaration added to the map, and `AppendDefinition` never
        // skips an activity definition. This holds only while the map was empty on entry, meaning
        // no earlier `Build` on this instance.
        var activityTypeDefinition = _namespaceToTypesMap.First().Value.First();
        // Removes the activity from the dependency output. Its namespace key stays, so that
        // namespace is still reported in the returned namespace list.
        _namespaceToTypesMap.First().Value.Clear();

        // Renders the types queued while the activity's properties were built, plus any
        // `WithTypes` types, up to the depth limit.
        BuildTypesDefintions();

        var dependencies =
            string.Join(
                _typeDefSeparator, 
                _namespaceToTypesMap.Values.SelectMany(s => s).Concat(_generatedAdditionalTypes));

        return ActivityDefinitionBuildResult.SuccessResult(
            activityTypeDefinition.TrimEnd(),
            dependencies.TrimEnd(),
            _namespaceToTypesMap.Keys.ToList());
    }

    /// <summary>
    /// Replaces each start type by its component types, then drops primitives, generic parameters
    /// and ignored namespaces. For example, `List&lt;Customer[]&gt;` and `Customer` both reduce to
    /// one `Customer`. The immutable hash set removes duplicates, and `_seenTypes` is reset to
    /// exactly this set.
    /// </summary>
    private void SimplifyTypes()
    {
        var enumerable = _types
            .SelectMany(FullySimplifyType)
            .Where(TypeIsNotPrimitiveOrIgnored);
        _types.Clear();
        _types.AddRange(enumerable.ToImmutableHashSet());
        _seenTypes = new HashSet<Type>(_types);
    }

    /// <summary>
    /// Each round snapshots and clears `_types`; rendering those types queues newly referenced ones
    /// for the next round. The loop stops at `_maxDepth + 1` rounds or when nothing new was queued.
    /// Types queued during the last allowed round remain in `_types` unrendered.
    /// </summary>
    private void BuildTypesDefintions()
    {
        for (int i = 0; i < _maxDepth + 1 && _types.Count > 0; i++)
        {
            var currentTypes = _types.ToImmutableList();
            _types.Clear();

            foreach (var type in currentTypes)
            {
                if (type.IsInterface)
                {
                    BuildFromInterface(type);
                }
                else if (type.IsEnum)
                {
                    BuildFromEnum(type);
                }
                else
                {
                    BuildFromClass(type);
                }
            }
        }
    }

    /// <summary>
    /// Enums are always rendered, even with no members, and their member names are never
    /// namespace-qualified. With the default separators this produces `enum Color { Red, Green, }`.
    /// </summary>
    private void BuildFromEnum(Type type)
    {
        var outerNamespace = type.Namespace ?? string.Empty;
        if (!_namespaceToTypesMap.ContainsKey(outerNamespace))
        {
            _namespaceToTypesMap[outerNamespace] = new List<string>();
        }

        var sBuilder = new StringBuilder();

        sBuilder
            .Append(GetTypeKeyword(type))
            .Append(' ')
            .Append(type.GetFriendlyName());

        sBuilder.Append($"{_classMembersSeparator}{{");
        // Appending a boxed enum value writes its name through `ToString`.
        foreach (var value in Enum.GetValues(type))
        {
            sBuilder.Append(_classMembersSeparator).Append(value).Append(',');
        }

        sBuilder.Append($"{_classMembersSeparator}}}");

        _namespaceToTypesMap[outerNamespace].Add(sBuilder.ToString());
    }

    /// <summary>
    /// Collects properties from the interface and from every interface it inherits, skipping those
    /// declared on interfaces in ignored namespaces; `Distinct` drops properties reached twice.
    /// Methods come from `GetPlatformExtensionMethods`.
    /// </summary>
    private void BuildFromInterface(Type type)
    {
        var properties = type.GetInterfaces()
            .Concat([type])
            .Where(i => !IsTypeInIgnoredNamespace(i))
            .SelectMany(i => i.GetProperties(_bindingFlags))
            .Distinct();

        var methods = type.GetPlatformExtensionMethods();

        AppendDefinition(type, properties, methods);
    }

    /// <summary>
    /// Hides a class property when a property with the same `ToString` signature (type and name,
    /// such as `Int32 Count`) is declared on one of the class's interfaces that lives in an ignored
    /// namespace. This keeps framework interface members such as collection counts out of the
    /// output.
    /// </summary>
    private void BuildFromClass(Type type)
    {
        var memberToNamespacesMap = new Dictionary<string, IList<Type>>();

        void BuildMemberToNamespacesMapForNamespaces(IEnumerable<MemberInfo> members, Type t)
        {
            foreach (var member in members)
            {
                var m = member.ToString();
                if (m is not null)
                {
                    if (!memberToNamespacesMap.TryGetValue(m, out var types))
                    {
                        types = [];
                        memberToNamespacesMap[m] = types;
                    }

                    memberToNamespacesMap[m].Add(t);
                }
            }
        }

        // The lookup is keyed by the signature string, so one signature can point to several
        // interfaces; a single ignored interface among them is enough to hide the property.
        foreach (var interfaceType in type.GetInterfaces())
        {
            BuildMemberToNamespacesMapForNamespaces(interfaceType.GetProperties(_bindingFlags), interfaceType);
        }

        // Generic classes are read from their definition, so property types show type parameters
        // instead of the concrete arguments of the queued constructed type.
        var classToInspect = type;
        if (classToInspect.IsGenericType)
        {
            classToInspect = type.GetGenericTypeDefinition();
        }

        var properties = classToInspect.GetProperties(_bindingFlags)
            .Where(member =>
            {
                var m = member.ToString();
                return m is null || 
                       !memberToNamespacesMap.TryGetValue(m, out var ts) || 
                       !ts.Any(IsTypeInIgnoredNamespace);
            });

        // In activity mode this also removes bookkeeping properties, hidden, obsolete or
        // marker-attributed properties, and getter-only properties. The result is materialized
        // once because it is enumerated several times later.
        if (IsActivityDefinition(type))
        {
            properties = properties
                .Where(p => !IsCommonExcludedProperty(p) && !IsExcludedActivityMarkup(p) && !IsReadOnlyProperty(p))
                .ToList();
        }

        // Methods are never rendered for activity definitions.
        var methods = _buildMode == BuildMode.ActivityDefinition ? Enumerable.Empty<MethodInfo>() : type.GetPlatformExtensionMethods();

        AppendDefinition(type, properties, methods);
    }

    /// <summary>
    /// `ConnectionId` is removed whatever its type; the other names are removed only with the exact
    /// type listed.
    /// </summary>
    private static bool IsCommonExcludedProperty(PropertyInfo prop) =>
        (prop.Name == "DisplayName" && prop.PropertyType == typeof(string)) ||
        (prop.Name == "Id" && prop.PropertyType == typeof(string)) ||
        (prop.Name == "ContinueOnError" && prop.PropertyType == typeof(InArgument<bool>)) ||
        (prop.Name == "ResultType" && prop.PropertyType == typeof(Type)) ||
        prop.Name == "ConnectionId";

    /// <summary>
    /// Properties whose type name starts with "Activity" are excluded here, except ActivityFunc,
    /// ActivityAction, ActivityDelegate and Activity&lt;T&gt; properties, which are kept so the
    /// replacement paths in BuildPropertyDefinition can handle them.
    /// </summary>
    private static bool IsExcludedActivityMarkup(PropertyInfo prop) =>
        (prop.PropertyType.Name.StartsWith("Activity") &&
         !ShouldBeReplacedWithSequence(prop.PropertyType.Name) &&
         !IsGenericActivity(prop.PropertyType)) ||
        prop.PropertyType.Name.Equals("MailFilterCollection") ||
        prop.GetCustomAttributes(true).Any(a =>
            a is BrowsableAttribute { Browsable: false } ||
            a.GetType().Name == "AutopilotIgnoredAttribute" ||
            a is ObsoleteAttribute);

    /// <summary>
    /// A property with a getter and no setter counts as read-only. A write-only property is kept.
    /// </summary>
    private static bool IsReadOnlyProperty(PropertyInfo prop) => prop.CanRead && !prop.CanWrite;

    /// <summary>
    /// Returns without output for a type with nothing to show, so empty dependency types leave no
    /// trace. Activity definitions are always written, even with no properties.
    /// </summary>
    private void AppendDefinition(Type type, IEnumerable<PropertyInfo> properties, IEnumerable<MethodInfo> methods)
    {
        if (!properties.Any() && !methods.Any() && !IsActivityDefinition(type))
        {
            return;
        }
        
        var outerNamespace = type.Namespace ?? string.Empty;
        if (!_namespaceToTypesMap.ContainsKey(outerNamespace))
        {
            _namespaceToTypesMap[outerNamespace] = new List<string>();
        }

        var sBuilder = new StringBuilder();

        // Generic types are named by their definition, so `Box<A>` and `Box<B>` render under the
        // same friendly name with its type parameters.
        var typeName = type.IsGenericType ? type.GetGenericTypeDefinition().GetFriendlyName() : type.GetFriendlyName();
        sBuilder
            .Append(GetTypeKeyword(type))
            .Append(' ')
            .Append(typeName);

        // The header always names `Activity` as the base, whatever the real base class. Each
        // constrained generic parameter gets a `where T : ...` clause, and its constraint types
        // are queued as dependencies.
        if (IsActivityDefinition(type))
        {
            sBuilder.Append(" : ").Append(typeof(Activity).GetFriendlyName());

            if (type.IsGenericTypeDefinition)
            {
                foreach (var genericType in type.GetGenericArguments())
                {
                    var constrainedTypes = genericType.GetGenericParameterConstraints();
                    if (constrainedTypes.Length != 0)
                    {
                        sBuilder.Append($" where {genericType.Name} : {string.Join(", ", constrainedTypes.Select(c => c.GetFriendlyName()))}");
                    }

                    foreach (var constrainedType in constrainedTypes)
                    {
                        AddTypeToQueueIfNeeded(constrainedType);
                    }
                }
            }
        }

        sBuilder
            .Append($"{_classMembersSeparator}{{");

        // Building each property queues its type as a side effect, so this loop feeds the next
        // round.
        foreach (var property in properties)
        {
            sBuilder.Append(_classMembersSeparator)
                .Append(DecorateWithCommentIfNecessary(BuildPropertyDefinition, property, type));
        }

        if (_buildMode != BuildMode.ActivityDefinition)
        {
            foreach (var method in methods)
            {
                sBuilder
                    .Append(_classMembersSeparator)
                    .Append(GetMethodDefinition(method));
            }
        }

        sBuilder
            .Append($"{_classMembersSeparator}}}");

        _namespaceToTypesMap[outerNamespace].Add(sBuilder.ToString());
    }

    /// <summary>
    /// Both conditions are needed: in the plain `Build` path, activity subclasses render as
    /// ordinary classes without the activity filters or replacements.
    /// </summary>
    private bool IsActivityDefinition(Type type)
    {
        return type.IsSubclassOf(typeof(Activity)) && _buildMode == BuildMode.ActivityDefinition;
    }

    /// <summary>
    /// The test uses the type's metadata name, such as `ActivityAction`1`, so matching is by prefix
    /// rather than by exact name.
    /// </summary>
    private static bool ShouldBeReplacedWithSequence(string propertyTypeName)
    {
        return IsActivityActionOrActivityFunc(propertyTypeName) || IsActivityDelegate(propertyTypeName);
    }
    
    private static bool IsGenericActivity(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Activity<>);
    }

    private static bool IsActivityActionOrActivityFunc(string propertyTypeName) =>
        propertyTypeName.StartsWith("ActivityAction") || propertyTypeName.StartsWith("ActivityFunc");

    private static bool IsActivityDelegate(string propertyTypeName) =>
        propertyTypeName.StartsWith("ActivityDelegate");

    /// <summary>
    /// The property type is queued before any replacement, so the original delegate or
    /// `Activity&lt;T&gt;` type still reaches the dependency queue. Other properties render as
    /// `type name;`.
    /// </summary>
    private string BuildPropertyDefinition(PropertyInfo propertyInfo, Type parentType)
    {
        var propertyType = propertyInfo.PropertyType;
        AddTypeToQueueIfNeeded(propertyType);

        if (IsActivityDefinition(parentType))
        {
            if (ShouldBeReplacedWithSequence(propertyType.Name))
            {
                return ReplaceActionsWithSequenceOrGeneratedType(propertyInfo, parentType);
            }

            if (IsGenericActivity(propertyType))
            {
                return ReplaceGenericActivityWithGenericInArgument(propertyInfo);
            }
        }

        // When the friendly name starts with `Nullable<`, it is swapped for the full argument name
        // plus `?`, for example `System.Int32?`. The namespace check then uses the `Nullable` type
        // itself, which is in `System`, so no prefix is added.
        return PrependNamespaceIfNeeded(
                   ExtractFriendlyNameFromNullable(propertyType.GetFriendlyName(), propertyType) + " " +
                   propertyInfo.Name + ";", propertyType);
    }
    
    /// <summary>
    /// The definition is built first, so its queuing side effects happen whether or not a hint is
    /// present.
    /// </summary>
    private string DecorateWithCommentIfNecessary(Func<PropertyInfo, Type, string> propertyDefinitionBuilder, PropertyInfo propertyInfo, Type parentType)
    {
        var definition = propertyDefinitionBuilder.Invoke(propertyInfo, parentType);

        if (IsActivityDefinition(parentType))
        {
            // The attribute is matched by its short type name alone, not by its assembly or
            // namespace.
            var hasAutopilotHintAttribute = propertyInfo
                .GetCustomAttributesData()
                .Any(a => a.AttributeType.Name == "AutopilotHintAttribute");

            if (hasAutopilotHintAttribute)
            {
                // The hint is the attribute's first constructor argument, read as a string.
                var hintValue =
                    (string)propertyInfo
                        .GetCustomAttributesData()
                        .First(a => a.AttributeType.Name == "AutopilotHintAttribute")
                        .ConstructorArguments[0]!
                        .Value!;

                // Puts the hint on its own comment line directly above the property, so it reads
                // as that property's documentation.
                return "// " + hintValue + Environment.NewLine + definition;
            }
        }

        return definition;
    }

    /// <summary>
    /// Renders a delegate-style activity property as `Sequence` by default. When the concrete
    /// generic argument types can be found, it renders the property with a generated helper class
    /// instead: one `VariableDefinition&lt;T&gt;` field per generic argument plus a `Sequence
    /// Handler` field.
    /// </summary>
    private string ReplaceActionsWithSequenceOrGeneratedType(PropertyInfo propertyInfo, Type parentActivityType)
    {
        // Builds the helper class with Roslyn `SyntaxFactory` and returns its formatted source
        // text.
        string GenerateActivityActionOrActivityFunction(string className, IEnumerable<string> types)
        {
            var classDeclaration = SyntaxFactory.ClassDeclaration(className);

            List<FieldDeclarationSyntax> members = new List<FieldDeclarationSyntax>();
            // Counts `int` arguments: with exactly one, it takes the loop-index name; with two or
            // more, each becomes `currentint` with a numeric suffix when needed.
            bool singleTypeInt = types.Count(f => f.Equals("int")) == 1;

            var index = 0;
            var usedNames = new HashSet<string>();
            foreach (string type in types)
            {
                // Field names use the last dotted segment of the friendly type name. For example,
                // `string` and `Customer` give `currentstring` and `currentCustomer`.
                string typeName = type.Split('.').Last();
                // If there are only one int argument it named currentIndex variable because of To UI convention
                string variableName = type.Equals("int") && singleTypeInt ? "currentIndex" : "current" + typeName;
                // In AAActivty1, there are two int V/O(s) in the definition, this will prevent name duplication
                if (usedNames.Contains(variableName))
                {
                    // The suffix counter starts at 0 and advances only on a collision. Three `int`
                    // arguments give `currentint`, `currentint0` and `currentint1`.
                    variableName = $"{variableName}{index++}";
                }

                usedNames.Add(variableName);

                // For each out/in argument, a new VariableDeclaration and FieldDeclaration will be created and written
                FieldDeclarationSyntax variableDeclarationNode = SyntaxFactory.FieldDeclaration(
                        SyntaxFactory
                            .VariableDeclaration(SyntaxFactory.ParseTypeName("VariableDefinition<" + type + ">"))
                            .AddVariables(SyntaxFactory.VariableDeclarator(variableName)));
                members.Add(variableDeclarationNode);
            }

            // Every generated class ends with a `Handler` field of type `Sequence`, after the
            // variable fields.
            FieldDeclarationSyntax handlerSequenceNode = SyntaxFactory.FieldDeclaration(
                    SyntaxFactory
                        .VariableDeclaration(SyntaxFactory.ParseTypeName("Sequence"))
                        .AddVariables(SyntaxFactory.VariableDeclarator("Handler")));
            members.Add(handlerSequenceNode);

            classDeclaration = classDeclaration.AddMembers(members.ToArray());

            // This line will format the generated class in order to be more readable
            return classDeclaration.NormalizeWhitespace(indentation: "    ").ToFullString();
        }

        var propertyType = propertyInfo.PropertyType;

        // The fallback type for non-generic delegates, or when no typed backing field is found.
        // The local generator function overwrites this captured variable when it produces a helper
        // class.
        string propertyTypeName = "Sequence";

        // For a `Func`, the result type is treated like any other generic argument and also
        // becomes a variable field.
        if (IsActivityActionOrActivityFunc(propertyType.Name) && propertyType.IsGenericType)
        {
            GenerateNewClassForActivityActionOrActivityFunc(propertyType);
        }

        // `ActivityDelegate` properties carry no type arguments, so the concrete type is read from
        // a private backing field named by convention. For example, property `Body` maps to field
        // `_body`; the field may be declared on any base class.
        if (IsActivityDelegate(propertyType.Name))
        {
            // Assumes a non-empty property name; only the first character is lower-cased.
            string fieldName = $"_{Char.ToLower(propertyInfo.Name[0]) + propertyInfo.Name.Substring(1)}";
            FieldInfo? generatedField = GetPrivateFieldInfo(parentActivityType, fieldName);
            if (generatedField is not null && generatedField.FieldType.IsGenericType)
            {
                GenerateNewClassForActivityActionOrActivityFunc(generatedField.FieldType);
            }
        }

        void GenerateNewClassForActivityActionOrActivityFunc(Type genericType)
        {
            var genericArguments = genericType.GenericTypeArguments;
            // Each call consumes one counter value, so the same property rendered twice gets two
            // different helper classes.
            string generatedClassName = ComputeGeneratedClassName(genericType, genericArguments);

            var generatedType = GenerateActivityActionOrActivityFunction(
                generatedClassName,
                genericArguments.Select(t => t.GetFriendlyName()));

            _generatedAdditionalTypes.Add(generatedType);

            // Switches the rendered property type from `Sequence` to the helper class.
            propertyTypeName = generatedClassName;
        }

        string ComputeGeneratedClassName(Type propertyType, Type[] genericArguments)
        {
            // Backticks are stripped from the parent name, so `ForEach`1` becomes `ForEach1`. The
            // first action helper for it is then `ActivityActionForEach11`, counter included.
            string activityName = parentActivityType.Name.Replace("`", "");
            string generatedClassName = propertyType.Name.StartsWith("ActivityAction")
                ? $"ActivityAction{activityName}{_activityActionIndex++}"
                : $"ActivityFunc{activityName}{_activityFuncIndex++}";

            // Only open generic parameters are appended. `ActivityAction<T>` on a generic activity
            // yields a name like `ActivityActionForEach11<T>`, while concrete arguments add
            // nothing to the name.
            if (genericArguments.Any(n => n.IsGenericParameter))
            {
                var genericArgsString = string.Join(", ", genericArguments.Where(o => o.IsGenericParameter).Select(s => s.Name));
                generatedClassName += "<" + genericArgsString + ">";
            }

            return generatedClassName;
        }

        return propertyTypeName + " " + propertyInfo.Name + ";";
    }

    /// <summary>
    /// Renders an `Activity&lt;T&gt;` property as an input argument of the same type argument,
    /// built from short type names. For example, `Activity&lt;Int32&gt; Result` becomes
    /// `InArgument&lt;Int32&gt; Result;`.
    /// </summary>
    private static string ReplaceGenericActivityWithGenericInArgument(PropertyInfo propertyInfo)
    {
        var inArgumentType = "InArgument";
        var typeArgumentReference = string.Join(", ", propertyInfo.PropertyType.GenericTypeArguments.Select(a => a.Name));
        return inArgumentType + "<" + typeArgumentReference + ">" + " " + propertyInfo.Name + ";";
    }

    /// <summary>
    /// A non-public instance lookup does not return private fields declared on base classes, so the
    /// search walks the `BaseType` chain until it finds the field or reaches the root. It returns
    /// null if no class declares the field.
    /// </summary>
    private static FieldInfo? GetPrivateFieldInfo(Type type, string fieldName)
    {
        var fieldInfo = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
        if (fieldInfo == null && type.BaseType != null)
        {
            // Recursively search in the base type
            fieldInfo = GetPrivateFieldInfo(type.BaseType, fieldName);
        }

        return fieldInfo;
    }

    /// <summary>
    /// For extension methods, the first (`this`) parameter is dropped, so the signature reads like
    /// an instance method. Return and parameter types are queued as dependencies.
    /// </summary>
    private string GetMethodDefinition(MethodInfo methodInfo)
    {
        string parametersStr;
        if (methodInfo.IsExtensionMethod())
        {
            parametersStr =
                string.Join(", ", methodInfo.GetParameters().Skip(1).Select(p => GetParameterDefinition(p)));
        }
        else
        {
            parametersStr = string.Join(", ", methodInfo.GetParameters().Select(p => GetParameterDefinition(p)));
        }

        var returnType = methodInfo.ReturnType;
        AddTypeToQueueIfNeeded(returnType);
        // The return type's namespace is prefixed to the whole signature. For example,
        // `MyApp.Models.Order GetOrder(int id);` has `int` left bare, because `System` is never
        // prefixed.
        return PrependNamespaceIfNeeded(
                   $"{ExtractFriendlyNameFromNullable(returnType.GetFriendlyName(), returnType)} {methodInfo.Name}({parametersStr});",
                   returnType);
    }

    /// <summary>
    /// Each parameter is qualified separately, for example `MyApp.Models.Filter filter`, and its
    /// type is queued.
    /// </summary>
    private string GetParameterDefinition(ParameterInfo parameterInfo)
    {
        var parameterType = parameterInfo.ParameterType;
        AddTypeToQueueIfNeeded(parameterType);
        return PrependNamespaceIfNeeded($"{ExtractFriendlyNameFromNullable(parameterType.GetFriendlyName(), parameterType)} {parameterInfo.Name}",
            parameterType);
    }

    /// <summary>
    /// Walks breadth-first through a type's component types and the arguments of its generic types.
    /// Each new, non-ignored component is added to `_types` for the next round. For example,
    /// `Dictionary&lt;string, Box&lt;Customer&gt;&gt;` queues `Box&lt;Customer&gt;` and then
    /// `Customer`.
    /// </summary>
    private void AddTypeToQueueIfNeeded(Type type)
    {
        var queue = new Queue<Type>();
        queue.Enqueue(type);
        while (queue.Count > 0)
        {
            foreach (var currentType in FullySimplifyType(queue.Dequeue()))
            {
                var type2 = currentType;
                // Arguments are enqueued even when the generic type itself is filtered out or
                // already seen, so their own types are still discovered.
                if (currentType.IsGenericType)
                {
                    type2 = currentType.GetGenericTypeDefinition();
                    foreach (var arg in currentType.GenericTypeArguments)
                    {
                        queue.Enqueue(arg);
                    }
                }

                // The seen check uses the generic definition, but the filter and the queued entry
                // use the constructed type.
                if (!_seenTypes.Contains(type2) && TypeIsNotPrimitiveOrIgnored(currentType))
                {
                    _seenTypes.Add(type2);
                    _types.Add(currentType);
                }
            }
        }
    }

    /// <summary>
    /// The `DataTable` check runs first, so a qualifying table type passes even though its
    /// namespace matches the ignored `System` prefix.
    /// </summary>
    private bool TypeIsNotPrimitiveOrIgnored(Type t)
    {
        // if the type is a "Just-in-Time Type" for a DataTable, then we accept that type, since this might mean it was
        // generated from the dependent databases (e.g. the "Modify Database Tables" with "dependentOn" the DB name)

        if (IsJitDataTable(t))
        {
            return true;
        }
        return !t.IsPrimitive && !t.IsGenericParameter && !IsTypeInIgnoredNamespace(t);
    }

    private bool IsJitDataTable(Type type)
    {
        if (typeof(DataTable).IsAssignableFrom(type))
        {
            // An attribute qualifies only with exactly two constructor arguments whose values
            // equal the expected pair, in order.
            return type.Assembly.CustomAttributes.Any((CustomAttributeData a) =>
            {
                if (a.ConstructorArguments.Count == 2)
                {
                    if ((string)a.ConstructorArguments[0].Value! == JitDataTableAsmCustomAttributesValues[0])
                    {
                        return (string)a.ConstructorArguments[1].Value! == JitDataTableAsmCustomAttributesValues[1];
                    }
                }
                return false;
            });
        }
        return false;
    }

    /// <summary>
    /// Types with no namespace, such as global types or some generic parameters, are never ignored.
    /// </summary>
    private bool IsTypeInIgnoredNamespace(Type? t)
    {
        return t is not null && t.Namespace is not null && _ignoredNamespacePrefixes.Any(t.Namespace.StartsWith) && ExcludedFromIgnoreNamespacePrefixes.Any(t.Namespace.StartsWith) == false;
    }

    /// <summary>
    /// Prefixes the type's namespace to the whole definition string. It is skipped when
    /// qualification is off, for generic parameters, for exactly `System`, and for namespaces
    /// starting with `System.Collections`. `System.IO` types, for example, are still prefixed.
    /// </summary>
    private string PrependNamespaceIfNeeded(string definition, Type t)
    {
        if (_fullyQualifyNamespaces && t.Namespace is not null && !t.IsGenericParameter && t.Namespace != SystemNamespace && !t.Namespace.StartsWith(SystemCollectionsNamespacePrefix))
        {
            return t.Namespace + "." + definition;
        }

        return definition;
    }

    private const string NullableTypePrefix = "Nullable<";
    
    /// <summary>
    /// Uses `Type.ToString` on the underlying type, so the result is the full name, for example
    /// `System.Int32?`, rather than a friendly name.
    /// </summary>
    private string ExtractFriendlyNameFromNullable(string typeName, Type type) => 
        typeName.StartsWith(NullableTypePrefix) ? $"{type.GenericTypeArguments[0]}?" : typeName;

    /// <summary>
    /// Repeats `SimplifyType` until every piece stops changing. For example, `List&lt;int[]&gt;[]`
    /// becomes `List&lt;int[]&gt;`, then `int[]`, then `int`. A type that simplifies to nothing,
    /// such as an open generic definition from a `System` namespace, disappears, and duplicate
    /// pieces collapse in the set.
    /// </summary>
    private static IEnumerable<Type> FullySimplifyType(Type originalType)
    {
        var unsimplifiedTypes = new Queue<Type>();
        var result = new HashSet<Type>();

        unsimplifiedTypes.Enqueue(originalType);
        while (unsimplifiedTypes.Count > 0)
        {
            var type = unsimplifiedTypes.Dequeue();
            var simplified = SimplifyType(type);
            if (simplified.Length == 1 && simplified[0] == type)
            {
                result.Add(type);
            }
            else
            {
                foreach (var type2 in simplified)
                {
                    unsimplifiedTypes.Enqueue(type2);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Arrays, pointers and by-ref types unwrap to their element type. Generic types whose
    /// namespace starts with `System` split into their type arguments, so framework containers
    /// vanish and only their contents remain. Generics from other namespaces, such as
    /// `MyApp.Box&lt;Customer&gt;`, are kept whole.
    /// </summary>
    private static Type[] SimplifyType(Type t)
    {
        if (t.IsArray || t.IsPointer || t.IsByRef)
        {
            return new[] { t.GetElementType()! };
        }

        if (t.IsGenericType)
        {
            // `GenericTypeArguments` is empty for a generic type definition, so such a type yields
            // no pieces at all.
            if (t.Namespace?.StartsWith(SystemNamespace) ?? false)
            {
                return t.GenericTypeArguments;
            }
        }

        return new[] { t };
    }

    /// <summary>
    /// Value types other than enums, such as structs, fail the `IsClass` test and fall through to
    /// `interface`.
    /// </summary>
    private static string GetTypeKeyword(Type t)
    {
        if (t.IsInterface)
        {
            return "interface";
        }

        if (t.IsEnum)
        {
            return "enum";
        }

        if (t.IsClass)
        {
            return "class";
        }

        // this shouldn't happen, but putting interface as default seems much more likely to work than making
        // an exception
        return "interface";
    }
}
