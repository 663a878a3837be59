/*
 * Registers the business-profile project templates with the base factory, each as an id paired
 * with a folder name. It then adds the blank business process template to the new-project list
 * through a template repository. GetBlankTemplate hands out a copy of that registered business
 * process template. CreateNewTemplate supplies BusinessProjectTemplate as the concrete type, and
 * GetTemplateFactoryId returns one fixed identifier.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Factory;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Resources;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Project.Factory
{
    internal class BusinessProjectTemplateFactory : BaseProjectTemplateFactory
    {
        /// <summary>
        /// Each template has an id constant and a folder-name constant; the constructor passes both
        /// to AddTemplate.
        /// </summary>
        internal const string BusinessProcessTemplateFolderName = "Business Project";
        internal const string BusinessProcessTemplateId = "BusinessProcessTemplate";
        internal const string CompleteWordTemplateTemplateFolderName = "Complete Word Template from Excel and Email";
        internal const string CompleteWordTemplateTemplateId = "CompleteWordTemplateAndEmailAsAttachment";
        internal const string CreatePowerPointPresentationFromDataScrapingTemplateFolder = "Create PowerPoint Presentation from Data Scraping";
        internal const string CreatePowerPointPresentationFromDataScrapingTemplateId = "CreatePowerPointPresentationFromDataScraping";
        internal const string SaveOutlookAttachmentsToFolderTemplateFolderName = "Save Outlook Attachments";
        internal const string SaveOutlookAttachmentsToFolderTemplateId = "SaveOutlookAttachmentsToFolder";
        internal const string EnterExcelRangeIntoApplicationTemplateFolderName = "Enter Excel Data into Website";
        internal const string EnterExcelRangeIntoApplicationTemplateId = "EnterExcelRangeIntoApplication";
        internal const string SaveExcelAttachmentsAndMergeTemplateFolderName = "Save Excel Attachments and Merge";
        internal const string SaveExcelAttachmentsAndMergeTemplateId = "SaveExcelAttachmentsAndMerge";
        internal const string SplitExcelSheetTemplateFolderName = "Split Excel Sheet Into Multiple Sheets";
        internal const string SplitExcelSheetTemplateId = "SplitExcelSheetIntoMultipleSheets";
        internal const string CreateRichHtmlEmailTemplateFolderName = "Create Rich HTML Email";
        internal const string CreateRichHtmlEmailTemplateId = "CreateRichHtmlEmail";
        internal const string DownloadFileTemplateFolderName = "Download File from Website";
        internal const string DownloadFileTemplateId = "DownloadFileTemplate";
        protected readonly ITemplateProjectRepository _templateProjectRepository;

        /// <summary>
        /// Uses this plugin's strings resources in place of the base class's resource manager.
        /// </summary>
        protected override ResourceManager ResourceManager { get; } = strings.ResourceManager;

        public BusinessProjectTemplateFactory(IFileSystem fileSystem, IPathConstants pathConstants, Func<ITemplateProjectRepository> templateProjectRepository, IProjectTemplateBuilder projectTemplateFactory)
            : base(fileSystem, pathConstants, projectTemplateFactory)
        {
            // Every template is registered with isHidden false and useResource true.
            AddTemplate(BusinessProcessTemplateId, BusinessProcessTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(CompleteWordTemplateTemplateId, CompleteWordTemplateTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(CreatePowerPointPresentationFromDataScrapingTemplateId, CreatePowerPointPresentationFromDataScrapingTemplateFolder, isHidden: false, useResource: true);
            AddTemplate(SaveOutlookAttachmentsToFolderTemplateId,SaveOutlookAttachmentsToFolderTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(EnterExcelRangeIntoApplicationTemplateId, EnterExcelRangeIntoApplicationTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(SplitExcelSheetTemplateId, SplitExcelSheetTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(CreateRichHtmlEmailTemplateId, CreateRichHtmlEmailTemplateFolderName, isHidden: false, useResource: true);
            AddTemplate(DownloadFileTemplateId, DownloadFileTemplateFolderName, isHidden: false, useResource: true);
            // The repository is resolved from the factory delegate only after all templates are
            // added, and AddTemplateProjects checks it for null before use.
            _templateProjectRepository = templateProjectRepository();
            AddTemplateProjects();
        }

        private void AddTemplateProjects()
        {
            if (_templateProjectRepository == null)
                return;

            // Only the business process template is listed, with Process output and the Business
            // profile, and it is linked back to its registration by TemplateId.
            _templateProjectRepository.Register(new TemplateProjectDescription(strings.NewBusinessProjectTemplateLabel, OutputType.Process, ProjectProfile.Business) { TemplateId = BusinessProcessTemplateId } );
        }

        public override ProjectTemplate GetBlankTemplate()
        {
            // Reads the stored entry for the business process id and returns a clone, never the
            // stored instance. The result is null when that template does not implement
            // ICloneable<IProjectTemplate> or the clone is not a BusinessProjectTemplate.
            return (_idsToFoldersAndProjectTemplates[BusinessProcessTemplateId].Item2 as ICloneable<IProjectTemplate>)?.Clone() as BusinessProjectTemplate;
        }

        protected override ProjectTemplate CreateNewTemplate()
        {
            return new BusinessProjectTemplate();
        }

        protected override string GetTemplateFactoryId(TemplateData data)
        {
            // The data argument is ignored, so every template from this factory reports the same
            // identifier.
            return "{7E4AC4C7-4474-4F78-8038-4960797980DA}";
        }
    }
}
