using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts {
    /// <summary>
    /// The studio service that manages the Templates. The manager is a central repository where Templates can be registered along with Template providers for fetching.
    /// </summary>
    public interface ITemplateService
    {
        /// <summary>
        /// Registers a template provider for a certain template type. This template provider will provide templates only for the said template type
        /// and will not be considered for other type template fetching operations.
        /// It must be invoked before ScanForTemplates to keep templates up-to-date.
        /// </summary>
        /// <typeparam name="TemplateType">The template type this provider is offering templates for</typeparam>
        void RegisterTemplateProvider<TemplateType>(ITemplateProvider<TemplateType> templateProvider) where TemplateType : ITemplate;

        /// <summary>
        /// Gets all the registered template keys for a given template type and a given location.
        /// </summary>
        /// <remarks>
        /// This method does not guarantee that the template exists anymore, it would try to rescan for templates
        /// if it can't find the given template. However this might fail if the template has disappeared.
        /// </remarks>
        /// <typeparam name="TemplateType">The type of templates for which to return IDs</typeparam>
        /// <param name="location">The location where to look for templates. Use <see cref="TemplateConstants.UserProvided"/> for user templates or <see cref="TemplateConstants.Installed"/> for installed templates</param>
        /// <returns>Registered key for all the templates</returns>
        IEnumerable<string> GetSupportedTemplateIds<TemplateType>(string location = null) where TemplateType : ITemplate;

        /// <summary>
        /// Gets a template by a given name of a given type. If the template is not found an attempt will be made to generate it based on the identifier
        /// If the template is still not found an exception will be thrown. Use Scan first if templates where added after the provider has been registered
        /// </summary>
        /// <typeparam name="TemplateType">The template type</typeparam>
        /// <param name="id">Template name to identify a template</param>
        /// <returns>The template corresponding to the given name</returns>
        TemplateType GetTemplate<TemplateType>(string id) where TemplateType : ITemplate;

        /// <summary>
        /// Generates a project template from the file path of a project json. If the template already exists it will refetch.
        /// </summary>
        /// <typeparam name="TemplateType">The type of the template that is generated</typeparam>
        /// <param name="filePath">The path to the project file to search for</param>
        /// <returns>The already registered template if it exists or the new generated one, null if it can't be found or the file does not represent a template</returns>
        TemplateType GenerateTemplate<TemplateType>(string filePath) where TemplateType : ITemplate;

        /// <summary>
        /// Loads a user template located in templateFolder. The method forces an additional parse of the template and
        /// assoction with any template sources that it may find after the template is loaded
        /// </summary>
        /// <typeparam name="TemplateType">The type of the template that is generated</typeparam>
        /// <param name="templateFolder">The absolute-path to the template folder. Together with the "template.json" part it denotes the file containing the template descriptor for a user template</param>
        TemplateType LoadUserTemplate<TemplateType>(string templateFolder) where TemplateType : ITemplate;


        /// <summary>
        /// Facilitates event driven template updates by announcing when the template database has been updated.
        /// </summary>
        event EventHandler TemplatesUpdated;

        /// <summary>
        /// Saves a project as a template to the My Templates folder and refetches the newly saved template to register it again.
        /// </summary>
        void SaveProjectAsTemplate(IProject project);

        /// <summary>
        /// Gets the Uri of the icon for a project template. Resolves from the icon path and the project path.
        /// </summary>
        string GetTemplateIconUriForProject(IProject project);

        /// <summary>
        /// Deletes a template registered to the registry by key.
        /// </summary>
        /// <typeparam name="TemplateType">The template type</typeparam>
        /// <param name="key">The key corresponding to the template</param>
        void DeleteTemplate<TemplateType>(string key) where TemplateType : ITemplate;

        /// <summary>
        /// Saves a user template to a json format regardless of the underlying template type
        /// </summary>
        /// <param name="template">The template object to save</param>
        /// <param name="destinationDir">The absolute destination folder.</param>
        void SaveUserTemplateJson(IProjectTemplate template, string destinationDir);

        /// <summary>
        /// Deletes the folder containing user template. This deletes the file containing the data of render template, generally template.json
        /// </summary>
        /// <param name="destinationDir">The destination dir.</param>
        void DeleteUserTemplateJson(string destinationDir);

        /// <summary>
        /// Scans for templates in all the locations and notifies the templates service to inform the view model of newly added templates
        /// </summary>
        /// <returns>The task for performing this operation (Not awaitable)</returns>
        Task ScanForTemplates();

        /// <summary>
        /// Announces a change to the template database to subscribers of TemplatesUpdated.
        /// ScanForTemplates already notifies after a scan, so this matters mainly when templates
        /// change some other way.
        /// </summary>
        void NotifyTemplatesUpdated();

        /// <summary>
        /// Registers a template source for some templates. This template source will provide templates only for the said template type
        /// and will not be considered for other type template fetching operations. It must be invoked before ScanForTemplates to keep templates up to date.
        /// </summary>
        void RegisterTemplateSource<TTemplate>(ITemplateSource<TTemplate> source) where TTemplate : ITemplate;

        /// <summary>
        /// Verifies if a template is already loaded from the provided folder.
        /// </summary>
        bool ContainsTemplate<TTemplate>(string folder) where TTemplate : ITemplate;
    }


}
