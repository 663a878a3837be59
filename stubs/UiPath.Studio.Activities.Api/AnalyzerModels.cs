// Stand-in for the activities API's workflow analyzer models: the parsed workflow that the studio
// hands to analyzers (activities, arguments, variables, expressions, the project). The studio's
// parser fills them; only what the parts read is here.
using System.Collections.Generic;

namespace UiPath.Studio.Analyzer.Models
{
    public enum ArgumentDirection
    {
        In,
        Out,
        InOut
    }

    /// <summary>An element of a parsed workflow, known by its id, with the element that holds it.</summary>
    /// <summary>A trigger that the analysis database found in a workflow.</summary>
    public interface ITriggerModel
    {
    }

    /// <summary>A start-triggers block (the triggers that start the project) that the analysis database found.</summary>
    public interface IStartTriggersModel
    {
    }

    public interface IWorkflowElement
    {
        string Id { get; }

        IWorkflowElement ImmediateParent { get; }
    }

    /// <summary>An element that holds expressions, and the elements below it that hold more.</summary>
    public interface IExpressionContainer : IWorkflowElement
    {
        IEnumerable<IExpressionModel> GetExpressions();

        IEnumerable<IExpressionContainer> GetChildExpressionContainers();
    }

    /// <summary>What a rule inspects: an activity or a workflow, shown by its display name.</summary>
    public interface IInspectionObject
    {
        string DisplayName { get; }
    }

    /// <summary>Where the inspected activity sits: its project.</summary>
    public interface IInspectionContext
    {
        IProjectSummary Project { get; }
    }

    /// <summary>A property of an activity that holds arguments or nested properties.</summary>
    public interface IPropertyModel
    {
        string DisplayName { get; }

        string DefinedExpression { get; }

        IReadOnlyCollection<IArgumentModel> Arguments { get; }

        IReadOnlyCollection<IPropertyModel> Properties { get; }
    }

    /// <summary>A case of a switch.</summary>
    public interface ICaseModel
    {
        string CaseExpression { get; }
    }

    /// <summary>A switch activity with its cases.</summary>
    public interface ISwitchModel : IActivityModel
    {
        IReadOnlyCollection<ICaseModel> Cases { get; }
    }

    public interface IActivityModel : IExpressionContainer, IInspectionObject
    {
        /// <summary>The activity's assembly-qualified type name.</summary>
        string Type { get; }

        IReadOnlyCollection<IActivityModel> Children { get; }

        IReadOnlyCollection<IVariableModel> Variables { get; }

        IReadOnlyCollection<IVariableModel> DelegateArguments { get; }

        IReadOnlyCollection<IArgumentModel> Arguments { get; }
#if NET
        // Members that newer hosts fill; a model without them has no name, properties or context.
        string IInspectionObject.DisplayName => null;

        IReadOnlyCollection<IPropertyModel> Properties => null;

        IInspectionContext Context => null;
#else

        IReadOnlyCollection<IPropertyModel> Properties { get; }

        IInspectionContext Context { get; }
#endif
    }

#if !NET
    /// <summary>
    /// What newer hosts' models hold on .NET Framework, where an interface has no default members (part 013): the
    /// model that has them implements these interfaces as well; without them there are none.
    /// </summary>
    public static class AnalyzerModelExtensions
    {
        extension(IInspectionContext context)
        {
            /// <summary>The variables in scope where the inspected activity sits.</summary>
            public IReadOnlyCollection<IVariableModel> Variables => (context as IInspectionScopeVariables)?.Variables;
        }

        extension(IVariableModel variable)
        {
            /// <summary>The variable's initial value as written; null when the model has none.</summary>
            public string DefinedExpression => (variable as IExpressionModel)?.DefinedExpression;

            /// <summary>The variable's default value; null when the model has none.</summary>
            public string DefaultValue => (variable as IExpressionModel)?.DefaultValue;
        }

        extension(IPropertyModel property)
        {
            /// <summary>The properties nested in the property's value (an options object's own properties).</summary>
            public IReadOnlyCollection<IPropertyModel> InternalProperties => (property as IInternalPropertiesModel)?.InternalProperties;
        }
    }

    /// <summary>An inspection context that knows the variables in scope.</summary>
    public interface IInspectionScopeVariables
    {
        IReadOnlyCollection<IVariableModel> Variables { get; }
    }

    /// <summary>A property model that knows its nested properties.</summary>
    public interface IInternalPropertiesModel
    {
        IReadOnlyCollection<IPropertyModel> InternalProperties { get; }
    }
#endif

    /// <summary>A node of a flowchart.</summary>
    public interface IFlowNodeModel : IExpressionContainer
    {
    }

    /// <summary>A state of a state machine.</summary>
    public interface IStateModel : IExpressionContainer
    {
        IReadOnlyCollection<IVariableModel> Variables { get; }
    }

    public interface IExpressionModel
    {
        string DefaultValue { get; }

        string DefinedExpression { get; }
    }

    public interface IVariableModel
    {
        string DisplayName { get; }

        /// <summary>The assembly-qualified type name.</summary>
        string Type { get; }
    }

    public interface IArgumentModel : IVariableModel, IExpressionModel
    {
        ArgumentDirection Direction { get; }

        bool HasLiteralExpression { get; }
    }

    public interface IProjectSummary
    {
        /// <summary>"VisualBasic" or "CSharp".</summary>
        string ExpressionLanguage { get; }
#if NET

        /// <summary>The project's files that other projects may not invoke.</summary>
        IEnumerable<string> IgnoredFiles => null;
#else

        /// <summary>The project's files that other projects may not invoke.</summary>
        IEnumerable<string> IgnoredFiles { get; }
#endif
    }

    public interface IWorkflowModel : IInspectionObject
    {
        IActivityModel Root { get; }

        IReadOnlyCollection<IArgumentModel> Arguments { get; }

        IReadOnlyCollection<string> ImportedNamespaces { get; }

        IProjectSummary Project { get; }
#if NET

        string IInspectionObject.DisplayName => null;
#endif
    }

    /// <summary>A package that the project depends on, by its name.</summary>
    public interface IDependency
    {
        string Name { get; }
    }

    /// <summary>The project as a whole, with its parsed workflows.</summary>
    public interface IProjectModel : IInspectionObject
    {
        IReadOnlyCollection<IWorkflowModel> Workflows { get; }
    }

    /// <summary>A code source file of the project (a coded workflow).</summary>
    public interface ICodeSourceFileModel
    {
        string SourceCode { get; }
    }
}

namespace UiPath.Studio.Activities.Api.Analyzer.Rules
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UiPath.Studio.Analyzer.Models;

    /// <summary>A rule of the workflow analyzer: its id, name, level and texts.</summary>
    public abstract class Rule
    {
        private TraceLevel? _errorLevel;

        protected Rule(string localizedName, string id)
        {
            LocalizedName = localizedName;
            Id = id;
        }

        public string Id { get; }

        public string LocalizedName { get; }

        public string RecommendationMessage { get; set; }

        public string DocumentationLink { get; set; }

        public TraceLevel DefaultErrorLevel { get; set; } = TraceLevel.Warning;

        /// <summary>The level the user chose; the default level until one is chosen.</summary>
        public TraceLevel ErrorLevel
        {
            get => _errorLevel ?? DefaultErrorLevel;
            set => _errorLevel = value;
        }

        public Dictionary<string, Parameter> Parameters { get; } = new Dictionary<string, Parameter>();

        /// <summary>The kinds of project the rule applies to; null for all.</summary>
        public List<string> ApplicableScopes { get; set; }
    }

    /// <summary>A rule that inspects objects of one kind.</summary>
    public class Rule<T> : Rule where T : IInspectionObject
    {
        public Rule(string localizedName, string id, Func<T, Rule, InspectionResult> inspector)
            : base(localizedName, id)
        {
            Inspector = inspector;
        }

        public Func<T, Rule, InspectionResult> Inspector { get; }
    }

    /// <summary>A setting of a rule that the user can change.</summary>
    public class Parameter
    {
        public string Key { get; set; }

        public string LocalizedDisplayName { get; set; }

        public string DefaultValue { get; set; }

        public string Value { get; set; }
    }

    /// <summary>What a rule found.</summary>
    public class InspectionResult
    {
        public bool HasErrors { get; set; }

        public TraceLevel ErrorLevel { get; set; }

        public string RecommendationMessage { get; set; }

        public string DocumentationLink { get; set; }

        public List<string> Messages { get; set; } = new List<string>();

        public List<InspectionMessage> InspectionMessages { get; set; } = new List<InspectionMessage>();
    }

    public class InspectionMessage
    {
        public string Message { get; set; }
    }

    /// <summary>A message that points at one activity.</summary>
    public class ActivityMessage : InspectionMessage
    {
        public string ActivityId { get; set; }
    }
}

namespace UiPath.Studio.Activities.Api.Analyzer.Rules
{
    using System;
    using System.Collections.Generic;

    /// <summary>A collector of project metadata (not a rule: it finds no fault), known by its id and name.</summary>
    public abstract class Metadata
    {
        protected Metadata(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public string Id { get; }

        /// <summary>The analyzer scopes it runs in ("DevelopmentRule", "BusinessRule").</summary>
        public List<string> ApplicableScopes { get; set; } = new List<string>();
    }

    /// <summary>A metadata collector run on each object of kind T.</summary>
    public class Metadata<T> : Metadata
    {
        public Metadata(string name, string id, Func<T, Metadata, MetadataResult> inspect) : base(name, id) => Inspect = inspect;

        public Func<T, Metadata, MetadataResult> Inspect { get; }
    }

    public class MetadataResult
    {
        public ICollection<MetadataMessage> MetadataMessages { get; set; } = new List<MetadataMessage>();
    }

    public enum MetadataType
    {
        UseApplication,
        RuntimeApplication
    }

    public class MetadataMessage
    {
        public MetadataType MetadataType { get; set; }
    }

    /// <summary>An application that the project's workflows open: its kind, program and arguments.</summary>
    public class UseApplicationMessage : MetadataMessage
    {
        public string ApplicationType { get; set; }

        public UseAplicationResource ExecutablePath { get; set; }

        public UseAplicationResource Arguments { get; set; }
    }

    /// <summary>A value of the message: a literal or an expression's text.</summary>
    public class UseAplicationResource
    {
        public string Value { get; set; }

        public bool IsExpression { get; set; }
    }
}
