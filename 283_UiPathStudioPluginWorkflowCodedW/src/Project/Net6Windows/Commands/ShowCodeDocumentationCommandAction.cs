/*
 * Opens the documentation page for the word under the caret in the code editor. Execute runs on
 * the dispatcher and handles the var keyword directly. For any other word, it asks the analysis
 * server for the word's definition with metadata and resolves the defining type by its
 * assembly-qualified name. It then chooses among a coded-automation activities page, a .NET API
 * page, a C# keyword page and a default page. Executing is raised first, and any exception is
 * reported through Faulted. The command is available only once the code analysis model is
 * initialized.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.CodedWorkflows;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using DiagnosticDefinition = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2.Definition;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands
{
    internal class ShowCodeDocumentationCommandAction : EditActionBase, IOmnisharpCommand
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IOmnisharpService _omnisharpService;
        private readonly ICodeAnalysisService _codeAnalysisService;
        private readonly IProjectAssemblyContainer _assemblyContainer;
        private readonly IUrlService _urlService;
        private readonly CodeDomProvider _provider = CodeDomProvider.CreateProvider("C#");

        /// <summary>
        /// Fallback page, opened whenever no more specific page can be chosen.
        /// </summary>
        private const string DefaultLink =
            "https://docs.uipath.com/studio/standalone/20{1}/user-guide/coded-automations-introduction";

        private const string MicrosoftLinkStart = "https://learn.microsoft.com/{0}/dotnet/api/";
        private const string KeywordsLink = "https://learn.microsoft.com/{0}/dotnet/csharp/language-reference/keywords/";
        private const string UiPathLinkStart = "https://docs.uipath.com/activities/lang-{0}/docs/";
        private const string VarLink = "https://learn.microsoft.com/{0}/dotnet/csharp/language-reference/statements/declarations#implicitly-typed-local-variables";

        public ShowCodeDocumentationCommandAction(
            IDispatcherService dispatcherService,
            IOmnisharpService omnisharpService,
            ICodeAnalysisService codeAnalysisService,
            IUrlService urlService,
            IProjectAssemblyContainer assemblyContainer)
            : base("ShowCodeDocumentationCommandAction")
        {
            _dispatcherService = dispatcherService;
            _omnisharpService = omnisharpService;
            _codeAnalysisService = codeAnalysisService;
            _assemblyContainer = assemblyContainer;
            _urlService = urlService;
        }

        public EventHandler Executing { get; set; }

        public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

        public override bool CanExecute(IEditorView view)
        {
            return base.CanExecute(view) && _codeAnalysisService.IsModelInitialized;
        }

        public override void Execute(IEditorView view)
        {
            _dispatcherService.InvokeAsync(
                async () =>
                {
                    try
                    {
                        Executing.SafeInvoke(this);

                        var word = view.GetCurrentWordText();

                        // var is matched before any server request and opens its own page instead
                        // of the general keyword page.
                        if (IsCurrentWordKeyword(view) && word == "var")
                        {
                            _urlService.OpenDocumentation(VarLink);
                            return;
                        }

                        var definitions = await GetDefinitions(view);
                        
                        // Only the first definition is used. With no definition or no metadata
                        // source, a keyword goes to the keyword reference page with the word
                        // appended, and any other word falls back to the default page.
                        if (definitions == null || definitions.Length == 0 || definitions[0].MetadataSource == null)
                        {
                            if (IsCurrentWordKeyword(view))
                            {
                                _urlService.OpenDocumentation(KeywordsLink + word);
                            }
                            else
                            {
                                LaunchDefault();
                            }

                            return;
                        }

                        // TypeName, a comma and AssemblyName form an assembly-qualified name;
                        // Type.GetType returns null when no such type is found, which also leads
                        // to the default page.
                        var type = Type.GetType(
                            definitions.First().MetadataSource.TypeName + ", " + definitions.First().MetadataSource.AssemblyName);

                        if (type == null)
                        {
                            LaunchDefault();
                            return;
                        }

                        var assemblyName = type.Assembly.GetName().Name;

                        // The first matching rule wins: the coded-automation page, then the .NET
                        // API page, then the default.
                        if (TryGetUiPathLink(assemblyName, type, word, out string uiPathLink))
                        {
                            _urlService.OpenDocumentation(uiPathLink);
                        }
                        else if (TryGetMicrosoftLink(assemblyName, type, word, out string microsoftLink))
                        {
                            _urlService.OpenDocumentation(microsoftLink);
                        }
                        else
                        {
                            LaunchDefault();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions, including any from the awaited definition request, are
                        // reported through Faulted rather than escaping the dispatcher callback.
                        Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(exception.Message, exception.StackTrace, exception.GetErrorDetails()));
                    }
                });
        }

        private void LaunchDefault()
        {
            _urlService.OpenDocumentation(DefaultLink);
        }

        /// <summary>
        /// Sends the position of the current word's first character, as line and character, in a
        /// go-to-definition request that asks for metadata, and returns the response's Definitions
        /// array as is.
        /// </summary>
        private async Task<DiagnosticDefinition[]> GetDefinitions(IEditorView view)
        {
            var word = view.GetCurrentWordTextRange();
            var position = view.CurrentSnapshot.OffsetToPosition(word.FirstOffset);
            var document = view.SyntaxEditor.Document;

            var definitionResponse =
                await _omnisharpService.GoToDefinitionV2(new GoToDefinitionRequest
                {
                    FileName = document.FileName,
                    Line = position.Line,
                    Column = position.Character,
                    WantMetadata = true,
                    ApplyChangesTogether = true,
                });

            return definitionResponse.Definitions;
        }

        /// <summary>
        /// Lists the names of the project's assemblies that carry
        /// CodedWorkflowsServiceRegistryAttribute, rebuilt on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImmutableArray<string> GetCodedAutomationsAssemblies() =>
            _assemblyContainer
                .Assemblies
                .Select(a => a.Assembly)
                .Where(a => a.GetCustomAttribute<CodedWorkflowsServiceRegistryAttribute>() is not null)
                .Select(a => a.GetName().Name)
                .ToImmutableArray();

        /// <summary>
        /// Builds an activities link only when the project contains the UiPath.CodedWorkflows
        /// assembly and the type's assembly is one of the marked coded-automation assemblies. The
        /// type's full name has its dots turned into dashes and is lowercased. The word is appended
        /// after a dash unless the type name already contains it, ignoring case. For example, type
        /// Ns.Tools.Widget with the word Run gives ns-tools-widget-run, while the word Widget gives
        /// ns-tools-widget.
        /// </summary>
        private bool TryGetUiPathLink(string assemblyName, Type type, string word, out string link)
        {
            link = null;

            if (!_assemblyContainer.Assemblies.Select(x => x.Assembly).Select(a => a.GetName().Name).Contains("UiPath.CodedWorkflows"))
            {
                return false;
            }

            if (!GetCodedAutomationsAssemblies().Contains(assemblyName))
            {
                return false;
            }
            
            link = UiPathLinkStart + type.FullName.Replace(".", "-").ToLower();

            if (!type.FullName.ToLower().Contains(word.ToLower()))
            {
                link += "-" + word.ToLower();
            }

            return true;
        }

        /// <summary>
        /// Accepts only assemblies whose name starts with System. or Microsoft., or ends with
        /// mscorlib. The word is appended to the lowercased full name after a dot unless the name
        /// already contains it, then backticks become dashes. For example,
        /// System.Collections.Generic.List`1 with the word Add becomes
        /// system.collections.generic.list-1.add after MicrosoftLinkStart. The check is a plain
        /// substring test, so a word found anywhere in the type name is not appended.
        /// </summary>
        private bool TryGetMicrosoftLink(string assemblyName, Type type, string word, out string link)
        {
            link = null;
            
            if (!assemblyName.StartsWith("System.") &&
                    !assemblyName.StartsWith("Microsoft.") &&
                    !assemblyName.EndsWith("mscorlib"))
            {
                return false;
            }
            
            link = MicrosoftLinkStart + type.FullName.ToLower();

            if (!type.FullName.ToLower().Contains(word.ToLower()))
            {
                link += "." + word.ToLower();
            }

            link = link.Replace('`', '-');
            return true;
        }
        
        /// <summary>
        /// Asks the code analysis service to classify the span from the current word's start to its
        /// end and compares the result with Keyword; Execute may call this twice for one word.
        /// </summary>
        private bool IsCurrentWordKeyword(IEditorView view)
        {
            SemanticHighlightClassification highlightClassification =
                _codeAnalysisService.ClassifyToken(
                    view.CurrentSnapshot.Document.FileName,
                    view.CurrentSnapshot.OffsetToPosition(view.FindCurrentWordStart()),
                    view.CurrentSnapshot.OffsetToPosition(view.FindCurrentWordEnd()));

            return highlightClassification == SemanticHighlightClassification.Keyword;
        }
    }
}
