/*
 * Builds a fixed list of Visual Basic workflow templates once, in the constructor, and creates the
 * file for a chosen template. The list is built in three framework sets: Legacy, Windows and
 * Portable. Each set adds a sequence, a flowchart, a state machine and a global handler template,
 * then an extract-as-workflow activity template, then four templates from base helpers.
 * GetTemplates hands this list out. HandleCreateNewDefaultBehaviour maps a template's UniqueId to
 * Visual Basic file content and writes it through the designer service, the exception handler
 * service or the file system. The id strings in the Add methods and in the switch must stay in
 * step, because an unlisted id throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    [ImplementationPriority(ImplementationPriority.VeryHigh)]
    public sealed class VisualBasicWorkflowDocumentFactory : WorkflowDocumentFactoryLanguageBase
    {
        /// <summary>
        /// Passed to the base constructor as this factory's id. The templates below take their
        /// factoryId from the inherited FactoryId property.
        /// </summary>
        internal const string WorkflowDocumentFactoryId = "{ACB8E7BA-F093-44C1-9B50-33ECA51AAE16}";
        /// <summary>
        /// Filled only during construction. GetTemplates returns this same instance on every call,
        /// so the order of the Add calls is the order callers see.
        /// </summary>
        private List<IWorkflowDocumentTemplate> _templates;

        /// <summary>
        /// Ties this factory to Visual Basic. Every content constant the switch below picks is a
        /// VisualBasic variant.
        /// </summary>
        public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.VisualBasic;

        /// <summary>
        /// All dependencies go to the base constructor, which takes them in a different order than
        /// this constructor's parameters. _fileTemplatesService, _designerFileService,
        /// _exceptionHandlerFileService and _extendedFileSystem are used here but not declared
        /// here, so they come from the base.
        /// </summary>
        public VisualBasicWorkflowDocumentFactory(IServiceResolver serviceResolver, 
            IWorkflowManagementService workflowService,
            IDesignerFileShellService designerFileService,
            IExceptionHandlerFileService exceptionHandlerFileService, 
            IExtendedFileSystem extendedFileSystem,
            Func<string, IWorkflowDocument> documentFactoryMethod,
            IFileTemplatesService fileTemplatesService,
            IExecutionTemplateService executionTemplateService,
            ITelemetryProvider telemetryProvider) : base(serviceResolver, workflowService, designerFileService, exceptionHandlerFileService, fileTemplatesService, executionTemplateService, extendedFileSystem, telemetryProvider, documentFactoryMethod, WorkflowDocumentFactoryId)
        {
            // Runs after the base constructor has finished, so FactoryId and the base helper
            // methods called while building the list are ready.
            InitializeTemplates();
        }

        private void InitializeTemplates()
        {
            // Creating a new list makes a repeated call start from empty rather than add a second
            // copy of every template.
            _templates = new List<IWorkflowDocumentTemplate>();

            // Each Add method adds nine templates, giving 27 in all, in the order Legacy, Windows,
            // Portable.
            AddLegacyTemplates();
            AddWindowsTemplates();
            AddPortableTemplates();
        }

        /// <summary>
        /// Adds the Legacy set. The Windows and Portable sets below have the same shape and differ
        /// only in ids and targetFramework.
        /// </summary>
        private void AddLegacyTemplates()
        {
            // The id here must equal the first switch case, which creates the Legacy Visual Basic
            // sequence. The path predicate reads _fileTemplatesService only when it is called, and
            // it rejects destinations inside the file templates folder.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{5EAFCBB0-C5DE-4765-AEA3-361E4CB92E92}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Sequence,
                icon: "NewSequenceIcon",
                name: strings.NewSequenceTemplate_Name,
                description: strings.NewSequenceTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Legacy,
                newTemplateTitle: strings.NewSequenceTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // The flowchart template. Its id must match the second switch case, or creation falls
            // to the default branch and throws.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{CE8D1030-B2E5-4804-95CE-86010EC3E60A}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Flowchart,
                icon: "NewFlowchartIcon",
                name: strings.NewFlowchartTemplate_Name,
                description: strings.NewFlowchartTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Legacy,
                newTemplateTitle: strings.NewFlowchartTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // The state machine template. It uses the NewStateMachine_ resource names, unlike the
            // sequence and flowchart templates, which use NewXTemplate_ names.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{3023FA77-AA1F-4128-8918-302692D4E765}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.StateMachine,
                icon: "NewStateMachineIcon",
                name: strings.NewStateMachine_TemplateName,
                description: strings.NewStateMachineTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Legacy,
                newTemplateTitle: strings.NewStateMachine_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // The global handler template leaves out InternHostProcess from its output types and
            // sets showAsErrorHandler. Its file is created by the exception handler service rather
            // than the designer service.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{12345678-3F06-48FE-898D-12AA28585874}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.GlobalHandler,
                icon: "ExceptionHandlerTemplateIcon",
                name: strings.NewExceptionHandler_Name,
                description: strings.NewExceptionHandler_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Legacy,
                newTemplateTitle: strings.NewExceptionHandler_NewTemplateTitle,
                showAsErrorHandler: true,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // activityTemplateMember passes the name of a resource, not its content. All three
            // framework sets use this same id, and one switch case serves all three.
            _templates.Add(new ActivityTemplate(
                uniqueIdString: "{665B17E7-3F06-48FE-898D-12AA28585874}",
                factoryId: FactoryId,
                activityTemplateMember: nameof(Properties.Resources.ExtractAsWorkflowTemplate),
                title: strings.ExtractAsWorkflowTemplate_Title,
                description: strings.ExtractAsWorkflowTemplate_Description,
                targetFramework: TargetFramework.Legacy,
                newTemplateTitle: strings.ExtractAsWorkflowTemplate_NewTemplateTitle)
            );

            // These four come from base helpers that take only the framework. Their ids are not
            // among the switch cases.
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Legacy));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Legacy));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Legacy));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Legacy));
        }

        /// <summary>
        /// Mirrors the Legacy set for TargetFramework.Windows. Only the four promptable templates
        /// get new ids.
        /// </summary>
        private void AddWindowsTemplates()
        {
            // Windows sequence template. Its id maps to Windows_VisualBasic_Sequence in the
            // switch.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{21B66039-8AD6-41BA-8319-759583803BAB}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Sequence,
                icon: "NewSequenceIcon",
                name: strings.NewSequenceTemplate_Name,
                description: strings.NewSequenceTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Windows,
                newTemplateTitle: strings.NewSequenceTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Windows flowchart template. Its id maps to Windows_VisualBasic_Flowchart.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{51724AC3-180B-4A88-8D43-1F442BEA6AF5}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Flowchart,
                icon: "NewFlowchartIcon",
                name: strings.NewFlowchartTemplate_Name,
                description: strings.NewFlowchartTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Windows,
                newTemplateTitle: strings.NewFlowchartTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));
            
            // Windows state machine template. Its id maps to Windows_VisualBasic_StateMachine.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{7E1FD3A6-8C09-40CF-98AF-8BF49AF96377}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.StateMachine,
                icon: "NewStateMachineIcon",
                name: strings.NewStateMachine_TemplateName,
                description: strings.NewStateMachineTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Windows,
                newTemplateTitle: strings.NewStateMachine_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Windows global handler. It has the same reduced output types and error-handler flag
            // as the Legacy one, and its case goes to the exception handler service.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{5E464B6D-0DD3-45B8-935C-192942A1B60B}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.GlobalHandler,
                icon: "ExceptionHandlerTemplateIcon",
                name: strings.NewExceptionHandler_Name,
                description: strings.NewExceptionHandler_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Windows,
                newTemplateTitle: strings.NewExceptionHandler_NewTemplateTitle,
                showAsErrorHandler: true,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Same id as the Legacy activity template. Only targetFramework tells the two apart.
            _templates.Add(new ActivityTemplate(
                uniqueIdString: "{665B17E7-3F06-48FE-898D-12AA28585874}",
                factoryId: FactoryId,
                activityTemplateMember: nameof(Properties.Resources.ExtractAsWorkflowTemplate),
                title: strings.ExtractAsWorkflowTemplate_Title,
                description: strings.ExtractAsWorkflowTemplate_Description,
                targetFramework: TargetFramework.Windows,
                newTemplateTitle: strings.ExtractAsWorkflowTemplate_NewTemplateTitle)
                );

            // The base helper templates for Windows, added in the same order as for Legacy.
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Windows));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Windows));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Windows));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Windows));
        }

        /// <summary>
        /// Mirrors the Legacy set for TargetFramework.Portable, again with new ids only for the
        /// four promptable templates.
        /// </summary>
        private void AddPortableTemplates()
        {
            // Portable sequence template. Its id maps to Portable_VisualBasic_Sequence.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{C0230C16-5E75-4F9E-BFCD-090C6AD651A4}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Sequence,
                icon: "NewSequenceIcon",
                name: strings.NewSequenceTemplate_Name,
                description: strings.NewSequenceTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Portable,
                newTemplateTitle: strings.NewSequenceTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Portable flowchart template. Its id maps to Portable_VisualBasic_Flowchart.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{EA82A204-795B-4D50-A795-8F6B33F74D8D}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.Flowchart,
                icon: "NewFlowchartIcon",
                name: strings.NewFlowchartTemplate_Name,
                description: strings.NewFlowchartTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Portable,
                newTemplateTitle: strings.NewFlowchartTemplate_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Portable state machine template. Its id maps to Portable_VisualBasic_StateMachine.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{D6219114-9F1D-49DD-8A73-DB7346C2F2F9}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.StateMachine,
                icon: "NewStateMachineIcon",
                name: strings.NewStateMachine_TemplateName,
                description: strings.NewStateMachineTemplate_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.InternHostProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Portable,
                newTemplateTitle: strings.NewStateMachine_NewTemplateTitle,
                showAsErrorHandler: false,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // Portable global handler. It is created through the exception handler service with
            // Portable_VisualBasic_GlobalHandler.
            _templates.Add(new PromptableWorkflowTemplate(
                uniqueIdString: "{E4C812B8-E4D1-4B8E-B811-729B633F1A57}",
                factoryId: FactoryId,
                type: WorkflowDocumentType.GlobalHandler,
                icon: "ExceptionHandlerTemplateIcon",
                name: strings.NewExceptionHandler_Name,
                description: strings.NewExceptionHandler_Description,
                supportedOutputTypes: new OutputType[] { OutputType.InProcess, OutputType.TestAutomationProcess },
                targetFramework: TargetFramework.Portable,
                newTemplateTitle: strings.NewExceptionHandler_NewTemplateTitle,
                showAsErrorHandler: true,
                supportsPathPredicate: path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, checkProjectStructure: true)
                ));

            // The third template with the shared activity id. It is created from its TemplateData,
            // so no Portable-specific content constant is needed.
            _templates.Add(new ActivityTemplate(
                uniqueIdString: "{665B17E7-3F06-48FE-898D-12AA28585874}",
                factoryId: FactoryId,
                activityTemplateMember: nameof(Properties.Resources.ExtractAsWorkflowTemplate),
                title: strings.ExtractAsWorkflowTemplate_Title,
                description: strings.ExtractAsWorkflowTemplate_Description,
                targetFramework: TargetFramework.Portable,
                newTemplateTitle: strings.ExtractAsWorkflowTemplate_NewTemplateTitle)
                );

            // The base helper templates for Portable close the list.
            _templates.Add(GetNewWorkflowTemplate(TargetFramework.Portable));
            _templates.Add(GetNewWorkflowFileTemplate(TargetFramework.Portable));
            _templates.Add(GetNewExecutionTemplate(TargetFramework.Portable));
            _templates.Add(GetDefaultExtractAsFileTemplate(TargetFramework.Portable));
        }

        /// <summary>
        /// Picks the file content by the template's UniqueId alone. Designer cases return the
        /// result of the service's CreateNew. Global handler cases return true once the service
        /// call completes, and an exception from it propagates. The activity case writes the file
        /// itself. Any id not listed throws.
        /// </summary>
        protected override async Task<bool> HandleCreateNewDefaultBehaviour(IWorkflowDocumentTemplate documentTemplate)
        {
            // Ids are matched as exact strings. For example, the Windows flowchart template's id
            // selects Windows_VisualBasic_Flowchart.
            switch (documentTemplate.UniqueId)
            {
                // Legacy sequence case. It passes the template's Destination and DocumentName with
                // the Legacy Visual Basic sequence content.
                case "{5EAFCBB0-C5DE-4765-AEA3-361E4CB92E92}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Legacy_VisualBasic_Sequence, true);
                case "{CE8D1030-B2E5-4804-95CE-86010EC3E60A}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Legacy_VisualBasic_Flowchart, true);
                case "{3023FA77-AA1F-4128-8918-302692D4E765}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Legacy_VisualBasic_StateMachine, true);
                case "{12345678-3F06-48FE-898D-12AA28585874}":
                    // The exception handler service receives the whole template, not just its
                    // destination and name.
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Legacy_VisualBasic_GlobalHandler);
                    // Reports success without a value from the service. A failure surfaces only as
                    // an exception from the awaited call.
                    return true;
                // Start of the Windows cases, which follow the same pattern as the Legacy ones
                // with Windows content.
                case "{21B66039-8AD6-41BA-8319-759583803BAB}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Windows_VisualBasic_Sequence, true);
                case "{51724AC3-180B-4A88-8D43-1F442BEA6AF5}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, 
                        WorkflowDocumentTemplates.Windows_VisualBasic_Flowchart, true);
                case "{7E1FD3A6-8C09-40CF-98AF-8BF49AF96377}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Windows_VisualBasic_StateMachine, true);
                case "{5E464B6D-0DD3-45B8-935C-192942A1B60B}":
                    // The Windows global handler, created the same way as the Legacy one.
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Windows_VisualBasic_GlobalHandler);
                    return true;
                // Start of the Portable cases, which follow the same pattern with Portable
                // content.
                case "{C0230C16-5E75-4F9E-BFCD-090C6AD651A4}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Portable_VisualBasic_Sequence, true);
                case "{EA82A204-795B-4D50-A795-8F6B33F74D8D}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Portable_VisualBasic_Flowchart, true);
                case "{D6219114-9F1D-49DD-8A73-DB7346C2F2F9}":
                    return await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName, WorkflowDocumentTemplates.Portable_VisualBasic_StateMachine, true);
                case "{E4C812B8-E4D1-4B8E-B811-729B633F1A57}":
                    // The Portable global handler, created the same way as the other two.
                    await _exceptionHandlerFileService.CreateNew(documentTemplate, WorkflowDocumentTemplates.Portable_VisualBasic_GlobalHandler);
                    return true;
                // One case serves the Legacy, Windows and Portable activity templates, because
                // they share this id.
                case "{665B17E7-3F06-48FE-898D-12AA28585874}":
                    // Only an ActivityTemplate carries TemplateData. Another template type with
                    // this id breaks out of the switch and returns false.
                    if (documentTemplate is ActivityTemplate template)
                    {
                        // Writes the text straight to Destination through the file system
                        // abstraction, bypassing the designer service, and completes without
                        // awaiting anything.
                        _extendedFileSystem.File.WriteAllText(documentTemplate.Destination, template.TemplateData);
                        return true;
                    }
                    break;
                default:
                    // Throwing, rather than returning false, makes an unmapped id fail loudly
                    // instead of silently creating nothing.
                    throw new NotImplementedException(UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.ExceptionMessages.TemplateNotImplemented);
            }

            // Reached only through the break in the activity case, when the template is not an
            // ActivityTemplate.
            return false;
        }

        /// <summary>
        /// Returns the list built in the constructor without copying it, typed as read-only. It
        /// holds 27 templates in Legacy, Windows, Portable order.
        /// </summary>
        public override IReadOnlyCollection<IWorkflowDocumentTemplate> GetTemplates()
        {
            return _templates;
        }
    }
}
