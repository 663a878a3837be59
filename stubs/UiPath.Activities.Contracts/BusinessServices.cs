// Stand-in for the studio's business-package contracts of the activities contracts package (not served
// here): the services that an activity package hands to the studio (auto-complete options, injected
// actions, package categories, scope contexts, hosted expression tools). Written from the activity packages' callers only; the
// studio calls them, so nothing here runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Activities.Contracts.Services
{
    /// <summary>One option that the studio offers while an expression is typed.</summary>
    public class AutoCompleteOption
    {
        public string Label { get; set; }
        public string Expression { get; set; }
        public Type ExpressionType { get; set; }
        public string IconBrushUri { get; set; }
        public bool IsAbsolute { get; set; }
        public IEnumerable<AutoCompleteOption> Children { get; set; }

        /// <summary>The tool that the studio hosts when the option is picked (the user builds the expression there).</summary>
        public HostedExpressionTool Tool { get; set; }

        /// <summary>The options that picking this one also sets, by the property that each goes into.</summary>
        public Dictionary<string, AutoCompleteOption> AssociatedOptions { get; } = new Dictionary<string, AutoCompleteOption>();

        /// <summary>Picking this option also sets the property to the given option.</summary>
        public void AssociateAutoCompleteOption(string propertyName, AutoCompleteOption option) => AssociatedOptions[propertyName] = option;

        /// <summary>What picking the option does to the expression being typed (one of <see cref="ActionTypes"/>; null: the default).</summary>
        public string ActionType { get; set; }

        /// <summary>The actions an option can take on the expression.</summary>
        public enum ActionTypes
        {
            AppendExpression,
            ReplaceExpresssion
        }
    }

    /// <summary>Gives the options of the auto-complete types that it supports.</summary>
    public abstract class AutoCompleteService
    {
        /// <summary>The keys of the context that the studio hands to the services.</summary>
        public static class ContextKeys
        {
            public const string DataSource = nameof(DataSource);
            public const string DataSourceResolverFunction = nameof(DataSourceResolverFunction);
            public const string InnerPropertyType = nameof(InnerPropertyType);
            public const string ModelPropertyKey = nameof(ModelPropertyKey);
            public const string StringExpanderFunction = nameof(StringExpanderFunction);
            public const string SelectionExpression = nameof(SelectionExpression);
            public const string SecondaryLinkedPropertyValue = nameof(SecondaryLinkedPropertyValue);
            public const string IsLoop = nameof(IsLoop);
            public const string MaxDepth = nameof(MaxDepth);
            public const string AutoCompleteLocation = nameof(AutoCompleteLocation);
            public const string PropertyEditorLocation = nameof(PropertyEditorLocation);
            public const string TextComposerLocation = nameof(TextComposerLocation);
        }

        public abstract bool IsTypeSupported(Type autocompleteType);

        public abstract IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType, Dictionary<string, object> context,
            Type targetType, string memberName, params object[] memberNameArguments);

        /// <summary>The options of the type, with no target type or member.</summary>
        public IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType, Dictionary<string, object> context)
            => GetOptions(autocompleteType, context, null, null);

        public virtual bool HasStudioSupport() => false;

        /// <summary>The options offered at once, without a member chosen; none by default.</summary>
        public virtual IEnumerable<AutoCompleteOption> GetQuickOptions(Type autocompleteType, Dictionary<string, object> context, Type targetType)
            => Enumerable.Empty<AutoCompleteOption>();

        /// <summary>Whether an outside tool (such as the spreadsheet application) picks values of the type; none by default.</summary>
        public virtual bool HasExpressionToolForType(Type autocompleteType) => false;

        public virtual bool HasExpressionToolForType(Type autocompleteType, Dictionary<string, object> context)
            => HasExpressionToolForType(autocompleteType);

        /// <summary>Opens the outside tool for the type; null when there is none.</summary>
        public virtual ExternalExpressionTool OpenExpressionTool(Type autocompleteType, Dictionary<string, object> context, Type targetType) => null;
    }

    /// <summary>
    /// An outside tool in which the user picks a value: the studio opens a session, polls it and reads the selection
    /// (a dictionary of keys that the tool and its package agree on), then quits it.
    /// </summary>
    public abstract class ExternalExpressionTool : IDisposable
    {
        /// <summary>Opens a session; returns its id.</summary>
        public abstract string OpenSession(Dictionary<string, string> sessionData);

        /// <summary>Whether the session is still alive.</summary>
        public abstract bool Ping(string sessionId);

        public abstract Dictionary<string, string> GetSelection(string sessionId);

        public abstract void Quit();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A tool that the studio hosts in its own window while an expression is built: it shows Content under
    /// Title, is handed the earlier result's data to restore, and gives its result ("Expression", or
    /// "ErrorMessage") when the user confirms.
    /// </summary>
    public abstract class HostedExpressionTool
    {
        public abstract string Title { get; }
        public abstract string IconBrushUri { get; set; }
        public abstract object Content { get; }

        public abstract void Initialize(Dictionary<string, object> data);

        public abstract Dictionary<string, object> GetResult();
    }

    /// <summary>An action that the studio shows beside a property (such as opening the file).</summary>
    public abstract class InjectedAction
    {
        public abstract string Label { get; }
        public abstract string IconBrushUri { get; }
        public abstract Task Execute { get; }
    }

    public abstract class InjectedActionsService
    {
        public abstract IEnumerable<InjectedAction> GetActions(Dictionary<string, object> context);
    }

    /// <summary>A category of the package's activities.</summary>
    public class ActivityCategory
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public string IconBrushUri { get; set; }
    }

    public abstract class PackageInfoService
    {
        public abstract IEnumerable<ActivityCategory> ActivityCategories { get; }
    }

    /// <summary>What an activity package hands to the studio's business features.</summary>
    public abstract class BusinessPackageDescriptorBase
    {
        public virtual PackageInfoService PackageInfoService => null;
        public virtual IEnumerable<AutoCompleteService> AutoCompleteServices => Enumerable.Empty<AutoCompleteService>();
        public virtual IEnumerable<InjectedActionsService> InjectedActionsServices => Enumerable.Empty<InjectedActionsService>();
        public virtual IEnumerable<CommonScenarios.ContextDefinition> ContextDefinitions => Enumerable.Empty<CommonScenarios.ContextDefinition>();
        public virtual IEnumerable<CodeAnalysis.ExpressionPreviewProvider> ExpressionPreviewProviders => Enumerable.Empty<CodeAnalysis.ExpressionPreviewProvider>();
        /// <summary>The providers that write a package's expressions (a binding to a value of a type).</summary>
        public virtual IEnumerable<CodeAnalysis.ExpressionProvider> ExpressionProviders => Enumerable.Empty<CodeAnalysis.ExpressionProvider>();
        public virtual WorkbookService WorkbookService => null;
        public virtual IEnumerable<CommonScenarios.ScenarioDefinition> ScenarioDefinitions => Enumerable.Empty<CommonScenarios.ScenarioDefinition>();
    }

    /// <summary>Opens the workbooks that a package's resources name, and tells which types hold a spreadsheet value.</summary>
    public abstract class WorkbookService
    {
        public abstract Type ExcelValueType { get; }

        public abstract void OpenWorkbook(string path, string editPassword, string password);

        public abstract bool IsTypeCompatible(Type requestedType);
    }
}

namespace UiPath.Activities.Contracts.CommonScenarios
{
    public enum ActivityContextType
    {
        Design,
        Execution,
        /// <summary>The studio asks for the variables that the activity offers the activities inside it.</summary>
        Variable,

        // The names the studio's context trace gives them: the activity itself (or a sibling that ran
        // before it) is seen as designed; an enclosing scope passes its body's arguments on while it executes.
        Self = Design,
        Parent = Execution
    }

    /// <summary>An argument that an activity exposes to the activities inside it.</summary>
    public class ContextArgument
    {
        public ContextArgument(string argumentName, string propertyPath, Type type = null, string typeMetadata = null)
        {
            ArgumentName = argumentName;
            PropertyPath = propertyPath;
            Type = type;
            TypeMetadata = typeMetadata;
        }

        /// <summary>An argument whose type the studio reads from the type metadata (a type name) instead.</summary>
        public ContextArgument(string argumentName, string propertyPath, string typeMetadata)
            : this(argumentName, propertyPath, null, typeMetadata)
        {
        }

        public string ArgumentName { get; }
        public string PropertyPath { get; set; }
        public Type Type { get; }
        public string TypeMetadata { get; }

        /// <summary>The expression that reads the argument where a scenario is applied; the studio sets it.</summary>
        public string ArgumentExpression { get; set; }
    }

    /// <summary>An argument met in the context of the place a scenario is applied: the activity that exposes it.</summary>
    public class ScenarioArgument
    {
        public ScenarioArgument(object activityModelItem, ContextArgument argument)
        {
            ActivityModelItem = activityModelItem;
            Argument = argument;
        }

        public object ActivityModelItem { get; }
        public ContextArgument Argument { get; }
#if NETFRAMEWORK

        /// <summary>The model item of the activity that exposes the argument.</summary>
        public System.Activities.Presentation.Model.ModelItem Owner => ActivityModelItem as System.Activities.Presentation.Model.ModelItem;
#endif
    }
#if NETFRAMEWORK

    /// <summary>The arguments that one activity (its model item) exposes to the activities inside it.</summary>
    public class ContextFrame
    {
        public ContextFrame(System.Activities.Presentation.Model.ModelItem owner, IEnumerable<ContextArgument> arguments)
        {
            Owner = owner;
            Arguments = arguments ?? Enumerable.Empty<ContextArgument>();
        }

        public System.Activities.Presentation.Model.ModelItem Owner { get; }

        public IEnumerable<ContextArgument> Arguments { get; }
    }
#endif

    /// <summary>The arguments a scenario takes; none means that it doesn't apply.</summary>
    public class MatchedArguments
    {
        public IEnumerable<ScenarioArgument> Arguments { get; set; }
    }

    /// <summary>What applying a scenario adds to the workflow.</summary>
    public class ScenarioResult
    {
        public object[] NewActivities { get; set; }
    }

    /// <summary>A ready-made piece of workflow that the studio offers where its arguments are in context.</summary>
    public abstract class ScenarioDefinition
    {
        public abstract string Name { get; }
        public abstract string Description { get; }

        public abstract MatchedArguments FindMatchingArguments(IEnumerable<ScenarioArgument> contextPropertiesTrace);

        public abstract ScenarioResult Apply(object ui, MatchedArguments arguments);

        /// <summary>The view in which the user completes the scenario before it is applied; null when it needs none.</summary>
        public virtual object GetUi(MatchedArguments arguments) => null;
    }

    /// <summary>Tells which arguments an activity exposes to the activities inside it.</summary>
    public abstract class ContextDefinition
    {
        /// <summary>The assembly-qualified name of the activity type the context is for (null: told by IsSupported).</summary>
        public virtual string ActivityType => null;

        public virtual bool IsSupported(object activity) => false;

        public virtual IEnumerable<ContextArgument> GetArguments(object activity, ActivityContextType contextType) => Enumerable.Empty<ContextArgument>();
#if NETFRAMEWORK

        /// <summary>The frames the activity (its model item) gives: one with its arguments when the activity is supported.</summary>
        public virtual IEnumerable<ContextFrame> GetContextFrames(System.Activities.Presentation.Model.ModelItem activity, ActivityContextType contextType)
        {
            var value = activity?.GetCurrentValue();
            if (IsSupported(value))
            {
                yield return new ContextFrame(activity, GetArguments(value, contextType).ToList());
            }
        }
#endif
    }

    /// <summary>The context of one activity type.</summary>
    public abstract class ContextDefinition<TActivity> : ContextDefinition
    {
        public override string ActivityType => typeof(TActivity).AssemblyQualifiedName;

        public override bool IsSupported(object activity) => activity is TActivity;

        public override IEnumerable<ContextArgument> GetArguments(object activity, ActivityContextType contextType) =>
            IsSupported(activity) ? GetActivityArguments(contextType) : Enumerable.Empty<ContextArgument>();

        protected abstract IEnumerable<ContextArgument> GetActivityArguments(ActivityContextType contextType);
    }
}

namespace UiPath.Activities.Contracts
{
    /// <summary>
    /// The features that the studio offers business packages, asked by name. The studio isn't here, so no
    /// feature is offered.
    /// </summary>
    public static class BusinessPackageFeatures
    {
        public static bool HasFeature(string feature) => false;
    }
}
