/*
 * Builds and serves the list of new-document templates for C# workflows, and creates the file when
 * one of those templates is chosen. The constructor hands its services and factory id to the base
 * class, then fills one private list with templates for the Legacy, Windows and Portable target
 * frameworks, in that order. GetTemplates returns that list. When a template is picked,
 * HandleCreateNewDefaultBehaviour matches its UniqueId against the ids registered here. It then
 * writes a sequence, flowchart or state machine through the designer file service, a global
 * handler through the exception handler service, or activity text straight to disk.
 */
using System;
using System.IO.Abstractions;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Configuration;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Plugin.Workflow.Contracts.Document;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Properties;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.UnhandledException.Interfaces;
using UiPath.Studio.Contracts.Desktop;
using IWorkflowDocument = UiPath.Studio.Plugin.Workflow.Services.Interfaces.IWorkflowDocument;

namespace UiPath.Studio.Plugin.Workflow
{
    [ImplementationPriority(100)]
    public sealed class CSharpWorkflowDocumentFactory : WorkflowDocumentFactoryLanguageBase
    {
        /// <summary>
        /// This id goes to the base constructor and identifies this factory. The template
        /// constructors below receive the inherited FactoryId instead.
        /// </summary>
        internal const string WorkflowDocumentFactoryId = "{ACB8E7BA-F093-44C1-9B50-33ECA51AAE17}";

        /// <summary>
        /// Assigned once, by InitializeTemplates from the constructor. Every later read, including
        /// GetTemplates, sees this same list instance.
        /// </summary>
        private System.Collections.Generic.List<IWorkflowDocumentTemplate> _templates;

        public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.CSharp;

        public CSharpWorkflowDocumentFactory(IServiceResolver serviceResolver,
            IWorkflowManagementService workflowService,
            IDesignerFileShellService designerFileService,
            IExceptionHandlerFileService exceptionHandlerFileService,
            IExtendedFileSystem extendedFileSystem,
            Func<string, IWorkflowDocument> documentFactoryMethod,
            IFileTemplatesService fileTemplatesService,
            IExecutionTemplateService executionTemplateService,
            ITelemetryProvider telemetryProvider)
            : base(serviceResolver, workflowService, designerFileService, exceptionHandlerFileService, fileTemplatesService, executionTemplateService,
                extendedFileSystem, telemetryProvider, documentFactoryMethod, WorkflowDocumentFactoryId)
        {
            // This runs in the constructor, so the list is complete before GetTemplates can be
            // called. The lambdas stored in the templates read _fileTemplatesService only later,
            // when a path is checked.
            InitializeTemplates();
        }

        private void InitializeTemplates()
        {
            // Any earlier contents are replaced, so calling this again would rebuild the list
            // rather than add duplicate entries.
            _templates = new();

            // The order of these three calls sets the order of the returned collection: all Legacy
            // entries first, then Windows, then Portable.
            AddLegacyTemplates();
            AddWindowsTemplates();
            AddPortableTemplates();
        }

        /// <summary>
        /// The Legacy, Windows and Portable methods share one layout. Each adds four promptable
        /// templates, one activity template, and four templates from inherited helpers, for nine
        /// entries per framework and twenty-seven in all.
        /// </summary>
        private void AddLegacyTemplates()
        {
            // The last argument is a path predicate. It returns false for any path that the file
            // templates service reports as inside its templates folder, and true for any other
            // path.
            _templates.Add(new PromptableWorkflowTemplate("{5EAFCBB0-C5DE-4765-AEA3-361E4CB92E93}", FactoryId, WorkflowDocumentType.Sequence,
                "NewSequenceIcon", strings.NewSequenceTemplate_Name, strings.NewSequenceTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Legacy, strings.NewSequenceTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{CE8D1030-B2E5-4804-95CE-86010EC3E60B}", FactoryId, WorkflowDocumentType.Flowchart,
                "NewFlowchartIcon", strings.NewFlowchartTemplate_Name, strings.NewFlowchartTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Legacy, strings.NewFlowchartTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{3023FA77-AA1F-4128-8918-302692D4E766}", FactoryId, WorkflowDocumentType.StateMachine,
                "NewStateMachineIcon", strings.NewStateMachine_TemplateName, strings.NewStateMachineTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Legacy, strings.NewStateMachine_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            // The global handler differs from the other three in two ways. Its output types leave
            // out Library, and it is the only one created with showAsErrorHandler set to true.
            _templates.Add(new PromptableWorkflowTemplate("{12345678-3F06-48FE-898D-12AA28585875}", FactoryId, WorkflowDocumentType.GlobalHandler,
                "ExceptionHandlerTemplateIcon", strings.NewExceptionHandler_Name, strings.NewExceptionHandler_Description, new[] { OutputType.Default, OutputType.Tests },
                TargetFramework.Legacy, strings.NewExceptionHandler_NewTemplateTitle, showAsErrorHandler: true,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            // This id is repeated in the Windows and Portable lists, so all three activity
            // templates reach the same case in HandleCreateNewDefaultBehaviour. Each stays
            // distinct in the list only through its TargetFramework.
            _templates.Add(new ActivityTemplate("{665B17E7-3F06-48FE-898D-12AA28585875}", FactoryId,
                "ExtractAsWorkflowTemplate", strings.ExtractAsWorkflowTemplate_Title, strings.ExtractAsWorkflowTemplate_Description,
                TargetFramework.Legacy, strings.ExtractAsWorkflowTemplate_NewTemplateTitle));
            // These four come from the base class with the framework passed in. Their ids are not
            // among the switch cases below.
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Legacy));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Legacy));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Legacy));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Legacy));
        }

        /// <summary>
        /// This mirrors AddLegacyTemplates with TargetFramework.Windows. It uses its own ids for
        /// the four promptable templates, and each of those ids maps to a Windows_CSharp_* file in
        /// the switch below.
        /// </summary>
        private void AddWindowsTemplates()
        {
            // If one of these ids changes, change the matching case in
            // HandleCreateNewDefaultBehaviour too. An id with no case makes creation throw
            // NotImplementedException.
            _templates.Add(new PromptableWorkflowTemplate("{9D56BC93-B035-487F-B793-8B6ED821141E}", FactoryId, WorkflowDocumentType.Sequence,
                "NewSequenceIcon", strings.NewSequenceTemplate_Name, strings.NewSequenceTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Windows, strings.NewSequenceTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{E63AC503-2664-467F-B50B-EAC5A3F07F65}", FactoryId, WorkflowDocumentType.Flowchart,
                "NewFlowchartIcon", strings.NewFlowchartTemplate_Name, strings.NewFlowchartTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Windows, strings.NewFlowchartTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{B1124F01-4D8A-4089-87BF-63C3665F25CD}", FactoryId, WorkflowDocumentType.StateMachine,
                "NewStateMachineIcon", strings.NewStateMachine_TemplateName, strings.NewStateMachineTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Windows, strings.NewStateMachine_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{23DEBB24-4452-4209-A3C0-0A4374DB7EAC}", FactoryId, WorkflowDocumentType.GlobalHandler,
                "ExceptionHandlerTemplateIcon", strings.NewExceptionHandler_Name, strings.NewExceptionHandler_Description, new[] { OutputType.Default, OutputType.Tests },
                TargetFramework.Windows, strings.NewExceptionHandler_NewTemplateTitle, showAsErrorHandler: true,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            // This is the same id as the Legacy and Portable activity templates, not a
            // Windows-specific one.
            _templates.Add(new ActivityTemplate("{665B17E7-3F06-48FE-898D-12AA28585875}", FactoryId,
                "ExtractAsWorkflowTemplate", strings.ExtractAsWorkflowTemplate_Title, strings.ExtractAsWorkflowTemplate_Description,
                TargetFramework.Windows, strings.ExtractAsWorkflowTemplate_NewTemplateTitle));
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Windows));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Windows));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Windows));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Windows));
        }

        /// <summary>
        /// This mirrors the other two builders with TargetFramework.Portable. Its four promptable
        /// ids map to the Portable_CSharp_* files below.
        /// </summary>
        private void AddPortableTemplates()
        {
            _templates.Add(new PromptableWorkflowTemplate("{A781BE5F-9551-448A-AEA5-181C2D77D7AD}", FactoryId, WorkflowDocumentType.Sequence,
                "NewSequenceIcon", strings.NewSequenceTemplate_Name, strings.NewSequenceTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Portable, strings.NewSequenceTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{0F08E854-0A81-4CAA-8EB2-C44890A5C647}", FactoryId, WorkflowDocumentType.Flowchart,
                "NewFlowchartIcon", strings.NewFlowchartTemplate_Name, strings.NewFlowchartTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Portable, strings.NewFlowchartTemplate_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new PromptableWorkflowTemplate("{393F7981-EB1F-4064-9AA0-741A735F2873}", FactoryId, WorkflowDocumentType.StateMachine,
                "NewStateMachineIcon", strings.NewStateMachine_TemplateName, strings.NewStateMachineTemplate_Description, new[] { OutputType.Default, OutputType.Library, OutputType.Tests },
                TargetFramework.Portable, strings.NewStateMachine_NewTemplateTitle, showAsErrorHandler: false,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            // As in the other frameworks, the handler template is offered for the Default and
            // Tests output types only.
            _templates.Add(new PromptableWorkflowTemplate("{A0C02BAE-B6B5-4FD1-AF04-0E765465032C}", FactoryId, WorkflowDocumentType.GlobalHandler,
                "ExceptionHandlerTemplateIcon", strings.NewExceptionHandler_Name, strings.NewExceptionHandler_Description, new[] { OutputType.Default, OutputType.Tests },
                TargetFramework.Portable, strings.NewExceptionHandler_NewTemplateTitle, showAsErrorHandler: true,
                (path) => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true)));
            _templates.Add(new ActivityTemplate("{665B17E7-3F06-48FE-898D-12AA28585875}", FactoryId,
                "ExtractAsWorkflowTemplate", strings.ExtractAsWorkflowTemplate_Title, strings.ExtractAsWorkflowTemplate_Description,
                TargetFramework.Portable, strings.ExtractAsWorkflowTemplate_NewTemplateTitle));
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Portable));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Portable));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Portable));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Portable));
        }

        /// <summary>
        /// This returns the stored list itself, not a copy. Callers see the read-only interface
        /// over the instance built in the constructor.
        /// </summary>
        public override System.Collections.Generic.IReadOnlyCollection<IWorkflowDocumentTemplate> GetTemplates()
        {
            return _templates;
        }

        /// <summary>
        /// Dispatches on the template's UniqueId. Ids for the designer files pass through the bool
        /// from _designerFileService.CreateNew. Global handler ids return true once the handler
        /// service call has completed. For example, a template carrying
        /// {E63AC503-2664-467F-B50B-EAC5A3F07F65} ends up calling CreateNew(Destination,
        /// DocumentName, Windows_CSharp_Flowchart, true), and that call's result is returned.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> HandleCreateNewDefaultBehaviour(IWorkflowDocumentTemplate documentTemplate)
        {
            // The match is an exact string comparison, so the case and the braces of the id must
            // match the ids registered in the Add*Templates methods.
            switch(documentTemplate.UniqueId)
            {
                case "{5EAFCBB0-C5DE-4765-AEA3-361E4CB92E93}":
                    // Destination and DocumentName come from the chosen template. The last
                    // argument, true, is the same for all nine designer-file cases.
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Legacy_CSharp_Sequence, true);
                case "{CE8D1030-B2E5-4804-95CE-86010EC3E60B}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Legacy_CSharp_Flowchart, true);
                case "{3023FA77-AA1F-4128-8918-302692D4E766}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Legacy_CSharp_StateMachine, true);
                case "{12345678-3F06-48FE-898D-12AA28585875}":
                    // The handler service receives the whole template instead of a destination and
                    // name, and its call returns no value that is used here.
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Legacy_CSharp_GlobalHandler);
                    // Once the awaited call has completed, true is returned whatever the service
                    // did internally. Any exception it throws propagates out of this method.
                    return true;
                case "{9D56BC93-B035-487F-B793-8B6ED821141E}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Windows_CSharp_Sequence, true);
                case "{E63AC503-2664-467F-B50B-EAC5A3F07F65}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Windows_CSharp_Flowchart, true);
                case "{B1124F01-4D8A-4089-87BF-63C3665F25CD}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Windows_CSharp_StateMachine, true);
                case "{23DEBB24-4452-4209-A3C0-0A4374DB7EAC}":
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Windows_CSharp_GlobalHandler);
                    return true;
                case "{A781BE5F-9551-448A-AEA5-181C2D77D7AD}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Portable_CSharp_Sequence, true);
                case "{0F08E854-0A81-4CAA-8EB2-C44890A5C647}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Portable_CSharp_Flowchart, true);
                case "{393F7981-EB1F-4064-9AA0-741A735F2873}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                        WorkflowDocumentTemplates.Portable_CSharp_StateMachine, true);
                case "{A0C02BAE-B6B5-4FD1-AF04-0E765465032C}":
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Portable_CSharp_GlobalHandler);
                    return true;
                // This one case serves the activity templates of all three frameworks, because
                // they share this id.
                case "{665B17E7-3F06-48FE-898D-12AA28585875}":
                    // The type test guards the cast. Some other template type could carry this id,
                    // and for that case the method returns false rather than throwing.
                    if (documentTemplate is ActivityTemplate activityTemplate)
                    {
                        // Writes TemplateData to the Destination path through the abstracted file
                        // system. Because this is WriteAllText, an existing file at that path is
                        // overwritten.
                        _extendedFileSystem.File.WriteAllText(activityTemplate.Destination, activityTemplate.TemplateData);
                        return true;
                    }
                    // Reached only when a template with the activity id is not an
                    // ActivityTemplate.
                    return false;
                // Any id not listed above, including those of the four helper-built templates if
                // they are routed here, throws instead of returning false.
                default:
                    throw new NotImplementedException(UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.ExceptionMessages.TemplateNotImplemented);
            }
        }
    }
}
