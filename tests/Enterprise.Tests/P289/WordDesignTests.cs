using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.Activities;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Shared.Activities.Design;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;
using UiPath.Word;
using UiPath.Word.Activities;
using UiPath.Word.Activities.Design;
using UiPath.Word.Activities.Design.ApiRegistration;
using UiPath.Word.Activities.Design.Business;
using UiPath.Word.Activities.Design.Client;
using UiPath.Word.Activities.Design.Client.Models;
using UiPath.Word.Activities.Design.Rules;
using UiPath.Word.Activities.Design.Services;
using UiPath.Word.Activities.Design.Services.Helpers;
using Xunit;
using DesignTexts = UiPath.Word.Activities.Design.Properties.UiPath_Word_Activities_Design;
using WordTexts = UiPath.Word.Properties.UiPath_Word;

namespace Enterprise.Tests.P289
{
    /// <summary>
    /// The Word designers' jobs that run without WPF or Word: the analyzer's metadata, the API registrations, the
    /// design-time UI automation provider and injected actions over the Use Word File card, the card's path
    /// reading, the toolbox per profile, the combo boxes' choices and the design-time client's checks. The views
    /// (WPF) and the attaching to Word (COM) are followed through the code. One collection: the smart-path
    /// expander is process-wide.
    /// </summary>
    [Collection("P289")]
    public class WordDesignTests
    {
        [Fact]
        public void TrackingRule_ReportsEachUseWordFileWithItsPath()
        {
            var scope = typeof(WordApplicationScope).AssemblyQualifiedName;
            var filePath = UiPath.Word.Activities.Properties.UiPath_Word_Activities.FilePathDisplayName;
            var project = new Project(
                new Workflow(new ActivityModel("Sequence", null,
                    new ActivityModel(scope, new Argument(filePath, "\"report.docx\"", literal: true)),
                    new ActivityModel("Other", null, new ActivityModel(scope, new Argument(filePath, "folder + \"a.docx\"", literal: false))))),
                new Workflow(null));

            var metadata = WordTrackingRule.Get();
            var messages = metadata.Inspect(project, metadata).MetadataMessages.Cast<UseApplicationMessage>().ToList();

            Assert.Equal("WD-MTD-001", metadata.Id);
            Assert.Equal(new[] { "DevelopmentRule", "BusinessRule" }, metadata.ApplicableScopes);
            Assert.Equal(2, messages.Count);
            Assert.All(messages, m => Assert.Equal(("word.exe", "WindowsApplication", MetadataType.UseApplication), (m.ExecutablePath.Value, m.ApplicationType, m.MetadataType)));
            Assert.Equal(("\"report.docx\"", false), (messages[0].Arguments.Value, messages[0].Arguments.IsExpression));
            Assert.Equal(("folder + \"a.docx\"", true), (messages[1].Arguments.Value, messages[1].Arguments.IsExpression));
        }

        [Fact]
        public void ApiRegistrations_FollowTheHostsFeatures()
        {
            var analyzer = new AnalyzerService();
            var analyzerRegistration = new AnalyzerConfigurationApiRegistration();
            analyzerRegistration.Initialize(new DesignApi(analyzer, "Windows", Features.V17.WorkflowAnalyzerV17));
            Assert.Equal("WD-MTD-001", Assert.Single(analyzer.Metadata).Id);

            new AnalyzerConfigurationApiRegistration().Initialize(new DesignApi(analyzer, "Windows"));
            Assert.Single(analyzer.Metadata);

            var portable = new DesignersForPortableApiRegistration();
            portable.Initialize(new DesignApi(null, "Portable", Features.V18.ProjectPropertiesV2, Features.V18.StudioDesignSettingsV2));
            Assert.True(portable.ShowDesignersForPortable);

            var windows = new DesignersForPortableApiRegistration();
            windows.Initialize(new DesignApi(null, "Windows", Features.V18.ProjectPropertiesV2, Features.V18.StudioDesignSettingsV2));
            Assert.False(windows.ShowDesignersForPortable);

            // Without the design settings feature the project's framework is not asked.
            var old = new DesignersForPortableApiRegistration();
            old.Initialize(new DesignApi(null, "Portable", Features.V18.ProjectPropertiesV2));
            Assert.False(old.ShowDesignersForPortable);
        }

        [Fact]
        public void UiAutomationProvider_AttachesToTheCardsDocumentOrToAnyOpenOne()
        {
            SmartPathsHelper.Initialize(null);
            var helper = new DesignTimeHelper();
            var provider = new WordDesignTimeUiAutomationProvider(helper);

            var info = provider.GetInfo(new Item(new WordApplicationScope { FilePath = "C:\\docs\\report.docx" }));
            Assert.Equal("C:\\docs\\report.docx", helper.Path);
            Assert.Equal("Document: 'C:\\docs\\report.docx'", info["info"]);
            Assert.Equal(WordTexts.WordApplicationScope_UiAutomationProvider_FailedToAttachToWord, info["error"]);

            // A card without a path: any open document; none open: the provider says so.
            helper.Path = null;
            info = provider.GetInfo(new Item(new WordApplicationScope()));
            Assert.True(helper.AnyDocument);
            Assert.Null(helper.Path);
            Assert.False(info.ContainsKey("info"));
            Assert.Equal(WordTexts.WordApplicationScope_UiAutomationProvider_FailedToAttachToWord, info["error"]);

            helper.AnyFailure = new WordException("Word is busy");
            Assert.Equal("Word is busy", provider.GetInfo(new Item(new WordApplicationScope()))["error"]);

            Assert.StartsWith("Invalid context type", (string)provider.GetInfo(new Item(new Sequence()))["error"]);
            Assert.Throws<ArgumentNullException>(() => provider.GetInfo(null));
        }

        [Fact]
        public void InjectedActions_OpenTheCardsFileAndItsFolder()
        {
            var service = Assert.IsType<WordInjectedActionsService>(Assert.Single(new BusinessPackageDescriptor().InjectedActionsServices));
            var folders = new List<string>();
            var path = Path.Combine(Path.GetTempPath(), "p289", "report.docx");
            var context = Context(new WordApplicationScope { FilePath = path }, folders);

            var actions = service.GetActions(context).ToList();
            Assert.Equal(new[] { DesignTexts.WordInjectedActions_OpenFileLabel, DesignTexts.WordInjectedActions_OpenFileLocationLabel }, actions.Select(a => a.Label));
            Assert.All(actions, a => Assert.Equal(System.Threading.Tasks.TaskStatus.Created, a.Execute.Status));

            actions[1].Execute.RunSynchronously();
            Assert.Equal(Path.GetDirectoryName(path), Assert.Single(folders));

            // A web address has no folder to open: the action fails when it runs.
            var web = service.GetActions(Context(new WordApplicationScope { FilePath = "https://contoso.sharepoint.com/sites/a/report.docx" }, folders)).Last();
            web.Execute.RunSynchronously();
            Assert.IsType<WordException>(web.Execute.Exception.InnerException);

            // No open-folder callback: only the file; a card without a path or another data source: nothing.
            context.Remove("OpenFileLocationFunc");
            Assert.Single(service.GetActions(context));
            Assert.Empty(service.GetActions(Context(new WordApplicationScope(), folders)));
            Assert.Empty(service.GetActions(Context(new Sequence(), folders)));
        }

        [Fact]
        public void PackageInfo_NamesTheWordCategoryByAssembly()
        {
            var category = Assert.Single(new BusinessPackageDescriptor().PackageInfoService.ActivityCategories);
            Assert.Equal($"{typeof(WordPackageInfoService).Assembly.FullName}/{DesignTexts.WordActivityCategoryID}", category.Id);
            Assert.Equal("#446CBB", category.Color);
        }

        [Fact]
        public void CardPath_IsReadFromLiteralsAndExpandedExpressions()
        {
            Func<string, string> expander = e => e == "folder + \"a.docx\"" ? "C:\\a.docx" : e;

            Assert.True(WordCardHelpers.TryGetPropertyValueFromCard(new WordApplicationScope(), c => c.FilePath?.Expression, expander, out var value));
            Assert.Null(value);
            Assert.True(WordCardHelpers.TryGetPropertyValueFromCard(new WordApplicationScope { FilePath = "b.docx" }, c => c.FilePath?.Expression, expander, out value));
            Assert.Equal("b.docx", value);

            var expression = new WordApplicationScope { FilePath = new InArgument<string>(new VisualBasicValue<string>("folder + \"a.docx\"")) };
            Assert.True(WordCardHelpers.TryGetPropertyValueFromCard(expression, c => c.FilePath?.Expression, expander, out value));
            Assert.Equal("C:\\a.docx", value);

            // An expression that the expander can't resolve is unresolved.
            var unknown = new WordApplicationScope { FilePath = new InArgument<string>(new VisualBasicValue<string>("otherFolder")) };
            Assert.False(WordCardHelpers.TryGetPropertyValueFromCard(unknown, c => c.FilePath?.Expression, expander, out value));
        }

        [Fact]
        public void SmartPaths_UseTheHostsExpanderOnlyWithItsFeature()
        {
            SmartPathsHelper.Initialize(new DesignApi(null, "Windows"));
            Assert.Equal("folder", SmartPathsHelper.DesignTimeExpanderFunction("folder"));

            SmartPathsHelper.Initialize(new DesignApi(null, "Windows", "DesignTimeExpressionExpanderServiceV1"));
            Assert.Equal("C:\\folder", SmartPathsHelper.DesignTimeExpanderFunction("folder"));
            SmartPathsHelper.Initialize(null);
        }

        [Fact]
        public void Toolbox_ShowsPerProfile()
        {
            var development = BuildHidden(StudioProfileKeys.Development);
            Assert.True(development(typeof(OldActivity)) && development(typeof(WordApplicationScope)));
            Assert.False(development(typeof(DocumentReadText)));

            var business = BuildHidden(StudioProfileKeys.Business);
            Assert.True(business(typeof(DocumentReadText)) && business(typeof(OldActivity)));
            Assert.False(business(typeof(WordApplicationScope)));

            var builder = new AttributeTableBuilder();
            builder.AddCategoryForProfile<WordReadText>(StudioProfileKeys.Business, "Word", "App Integration.Word");
            builder.AddCategoryForProfile<DocumentReadText>(StudioProfileKeys.Development, "Word.File", "App Integration.Word.File");
            var table = builder.CreateTable();
            Assert.Equal("Word", table.GetCustomAttributes(typeof(WordReadText)).OfType<CategoryAttribute>().Single().Category);
            Assert.Equal("App Integration.Word.File", table.GetCustomAttributes(typeof(DocumentReadText)).OfType<CategoryAttribute>().Single().Category);
        }

        [Fact]
        public void ComboBoxes_OfferOnlyThePositionsThatApply()
        {
            Assert.Equal(new[] { Position.Before, Position.After, Position.Replace }, EnumsForCombobox.PositionBeforeAfterReplaceOnly.Select(e => (Position)e.Value));
            Assert.Equal(new[] { Position.Start, Position.End }, EnumsForInsertHyperlinkComboBox.PositionStartAndEndOnly.Select(e => (Position)e.Value));
            Assert.Equal(Occurrence.All, (Occurrence)Assert.Single(EnumsForCombobox.OccurrenceAllOnly).Value);
            Assert.Equal(Enum.GetNames(typeof(InsertRelativeType)), LocalizedEnum<InsertRelativeType>.GetLocalizedValues().Select(e => e.Name));
        }

        [Fact]
        public void Client_AppendsOnlyToASelectedTable()
        {
            var client = new WordClient();
            var text = new WordRange { Elements = new[] { client.CreateElement("text") } };
            Assert.Equal(WordTexts.ExpectedSelectionInsideTable, Assert.Throws<WordException>(() => client.AppendToTable(1, text, new DataTable())).Message);
            var twoTables = new WordRange { Elements = new[] { client.CreateElement(new DataTable()), client.CreateElement(new DataTable()) } };
            Assert.Throws<WordException>(() => client.AppendToTable(1, twoTables, new DataTable()));
        }

        private static Func<Type, bool> BuildHidden(string profile)
        {
            var builder = new AttributeTableBuilder();
            new Metadata { Profile = profile }.Hide(builder);
            var table = builder.CreateTable();
            return t => table.GetCustomAttributes(t).OfType<BrowsableAttribute>().Any(b => !b.Browsable);
        }

        private static Dictionary<string, object> Context(Activity dataSource, List<string> folders) => new()
        {
            { "StringExpanderFunction", (Func<string, string>)(s => s) },
            { AutoCompleteService.ContextKeys.DataSource, dataSource },
            { "OpenFileLocationFunc", (Action<string>)folders.Add },
        };

        public sealed class OldActivity : CodeActivity
        {
        }

        private sealed class Metadata : DesignerMetadataBase
        {
            public void Hide(AttributeTableBuilder builder) => HideTypes(builder);
            protected override IEnumerable<Assembly> GetAssemblies() => new[] { typeof(WordApplicationScope).Assembly, typeof(OldActivity).Assembly };
            protected override IEnumerable<Type> GetBusinessSpecificTypes() => new[] { typeof(WordApplicationScope) };
            protected override IEnumerable<Type> GetSharedTypes() => new[] { typeof(WordReadText) };
            protected override IEnumerable<Type> GetLegacyTypes() => new[] { typeof(OldActivity) };
        }

        private sealed class DesignTimeHelper : IWordDesignTimeHelper
        {
            public string Path;
            public bool AnyDocument;
            public Exception AnyFailure;

            public IWordDocumentInternal AttachToSpecificDocument(string path)
            {
                Path = path;
                return null;
            }

            public IWordDocumentInternal AttachToAnyDocument()
            {
                AnyDocument = true;
                return AnyFailure is null ? null : throw AnyFailure;
            }
        }

        private sealed class Item : ModelItem
        {
            private readonly object _value;
            public Item(object value) => _value = value;
            public override Type ItemType => _value.GetType();
            public override ModelPropertyCollection Properties => null;
            public override object GetCurrentValue() => _value;
        }

        private sealed class DesignApi : IWorkflowDesignApi, IProjectPropertiesService, IDesignTimeExpressionExpanderService
        {
            private readonly string[] _features;
            private readonly string _framework;

            public DesignApi(IAnalyzerConfigurationService analyzer, string framework, params string[] features)
            {
                WorkflowAnalyzerConfigService = analyzer;
                _framework = framework;
                _features = features;
            }

            public bool HasFeature(string feature) => _features.Contains(feature);
            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; }
            public UiPath.Activities.Api.Base.IAccessProvider AccessProvider => null;
            public UiPath.Studio.Activities.Api.Settings.IDesignSettingsService Settings => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IProjectPropertiesService ProjectPropertiesService => this;
            public IDesignTimeExpressionExpanderService DesignTimeExpressionExpanderService => this;
            public ExpressionLanguage GetExpressionLanguage() => ExpressionLanguage.VisualBasic;
            public string GetTargetFramework() => _framework;
            public string ExpandString(string originalExpression) => "C:\\" + originalExpression;
        }

        private sealed class AnalyzerService : IAnalyzerConfigurationService
        {
            public List<Metadata<IProjectModel>> Metadata { get; } = new();
            public void AddRule<T>(Rule<T> rule) where T : IInspectionObject { }
            public void AddMetadata<T>(Metadata<T> metadata) => Metadata.Add((Metadata<IProjectModel>)(object)metadata);
        }

        private sealed class Project : IProjectModel
        {
            public Project(params IWorkflowModel[] workflows) => Workflows = workflows;
            public IReadOnlyCollection<IWorkflowModel> Workflows { get; }
            public string DisplayName => "Project";
        }

        private sealed class Workflow : IWorkflowModel
        {
            public Workflow(IActivityModel root) => Root = root;
            public IActivityModel Root { get; }
            public IReadOnlyCollection<IArgumentModel> Arguments => Array.Empty<IArgumentModel>();
            public IReadOnlyCollection<string> ImportedNamespaces => Array.Empty<string>();
            public IProjectSummary Project => null;
        }

        private sealed class ActivityModel : IActivityModel
        {
            public ActivityModel(string type, IArgumentModel argument, params IActivityModel[] children)
            {
                Type = type;
                Arguments = argument is null ? Array.Empty<IArgumentModel>() : new[] { argument };
                Children = children;
            }

            public string Type { get; }
            public IReadOnlyCollection<IActivityModel> Children { get; }
            public IReadOnlyCollection<IArgumentModel> Arguments { get; }
            public IReadOnlyCollection<IVariableModel> Variables => Array.Empty<IVariableModel>();
            public IReadOnlyCollection<IVariableModel> DelegateArguments => Array.Empty<IVariableModel>();
            public string Id => Type;
            public IWorkflowElement ImmediateParent => null;
            public IEnumerable<IExpressionModel> GetExpressions() => Arguments;
            public IEnumerable<IExpressionContainer> GetChildExpressionContainers() => Children;
        }

        private sealed class Argument : IArgumentModel
        {
            public Argument(string displayName, string expression, bool literal)
            {
                DisplayName = displayName;
                DefinedExpression = expression;
                HasLiteralExpression = literal;
            }

            public string DisplayName { get; }
            public string DefinedExpression { get; }
            public bool HasLiteralExpression { get; }
            public string DefaultValue => null;
            public string Type => typeof(InArgument<string>).AssemblyQualifiedName;
            public UiPath.Studio.Analyzer.Models.ArgumentDirection Direction => UiPath.Studio.Analyzer.Models.ArgumentDirection.In;
        }
    }
}
