/*
 * Backs the code generation window. The constructor captures the editor's selection once, taking
 * the selected text as the prompt and working out the target line and the document offset where
 * generated code goes. The generate command packs these values into CodeGenerationOptions and
 * passes them, with the editor's document, to the code generation service. IsValid also requires
 * the code analysis model to be initialized and the design-time assembly cache to have no errors.
 * ToolTip gives its text only while the view model is invalid.
 */
using System.IO;
using System.Threading.Tasks;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.ViewModels
{
    internal class CodeGenerationViewModel : NotifyDataErrorInfoImpl, ICodeGenerationViewModel
    {
        private readonly ICodeGenerationService _codeGenerationService;
        private readonly ICodeAnalysisService _codeAnalysisService;
        private readonly DesignTimeAssemblyCompilationCache _designTimeAssemblyCache;
        private string _promptText;
        private string _fileName;
        private string _filePath;
        private int _targetLine;
        /// <summary>
        /// Computed once in the constructor, so edits made before Generate do not move it.
        /// </summary>
        private int _insertionOffset;
        private readonly IEditorView _view;
        private readonly CodeGenerationRequestSource _requestSource = CodeGenerationRequestSource.ToolWindow;


        public CodeGenerationViewModel(ICommandFactory commandFactory, IEditorView view, ICodeGenerationService codeGenerationService, ICodeAnalysisService codeAnalysisService, DesignTimeAssemblyCompilationCache designTimeAssemblyCache)
        {
            _codeGenerationService = codeGenerationService;
            _codeAnalysisService = codeAnalysisService;
            _designTimeAssemblyCache = designTimeAssemblyCache;
            _view = view;
            OnGenerateCommand = commandFactory.CreateTaskCommand(OnGenerate);
            // Leading whitespace is dropped from the selected text before it becomes the prompt.
            PromptText = _view.SelectedText.TrimStart();
            TargetLine = _view.Selection.LastPosition.Line;
            // A non-empty selection marks the request as made with the selected text; otherwise it
            // stays a plain tool window request.
            if (!_view.SelectedText.IsNullOrEmpty())
            {
                _requestSource = CodeGenerationRequestSource.ToolWindowWithSelectedText;
                TargetLine = _view.Selection.LastPosition.Line + 1;
            }
            // Lines is zero-based, so with a selection ending on the last line, TargetLine is past
            // the end of the snapshot; the code then goes at the end of the document.
            _insertionOffset = TargetLine < _view.CurrentSnapshot.Lines.Count
                ? _view.CurrentSnapshot.Lines[TargetLine].StartOffset
                : _view.CurrentSnapshot.Text.Length;
            FilePath = _view.CurrentSnapshot.Document.FileName;
            FileName = Path.GetFileName(FilePath);
        }

        public string PromptText
        {
            get => _promptText;
            set => SetIfChanged(value, ref _promptText);
        }

        public int TargetLine
        {
            get => _targetLine;
            set => SetIfChanged(value, ref _targetLine);
        }

        public string FileName
        {
            get => _fileName;
            set => SetIfChanged(value, ref _fileName);
        }

        public string FilePath
        {
            get => _filePath;
            set => SetIfChanged(value, ref _filePath);
        }

        public override bool IsValid => base.IsValid && (
            _codeAnalysisService.IsModelInitialized && 
            !_designTimeAssemblyCache.HasErrors);
        public string ToolTip => !IsValid
            ? strings.GenerateCodeButton_ToolTip_Disabled
            : null;
        public string GenerateCodeLabel => string.Format(strings.CodeGenerationWindow_Label, FileName, TargetLine+1); 
        

        public TaskCommand OnGenerateCommand { get; private set; }
        

        private async Task CommitInputAsync()
        {
            // A default CancellationToken can never be canceled, so this request cannot be stopped
            // through the token.
            var cancellationToken = new System.Threading.CancellationToken();
            var options = new CodeGenerationOptions
            {
                PromptText = PromptText,
                FilePath = FilePath,
                Line = TargetLine,
                Offset = _insertionOffset,
                Source = _requestSource
            };
            await _codeGenerationService.GenerateCode(_view.SyntaxEditor.Document, options, cancellationToken);
        }

        private async Task OnGenerate()
        {
            await CommitInputAsync();
        }
    }
}
