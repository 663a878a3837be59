/*
 * Validates a test case file project item and sends each validation error to the Studio errors
 * service. Each error description becomes an error source placed at this item's location.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation
{
    /// <summary>
    /// The test case project item validator.
    /// </summary>
    public class ProTestCaseFileProjectItemValidator : TestCaseFileProjectItemValidator
    {
        private readonly IErrorsService _errorService;
        
        public ProTestCaseFileProjectItemValidator(IProjectItem projectItem, IProjectService projectService, IFileSystem fileSystem, IProjectFileValidatorService projectFileValidatorService, Func<IErrorsService> errorServiceFactory) : base(projectItem, projectService, fileSystem, projectFileValidatorService)
        {
            // The factory is called once, here; a null result throws ArgumentNullException at
            // construction rather than failing later in LogError.
            _errorService = errorServiceFactory() ?? throw new ArgumentNullException(nameof(errorServiceFactory));
        }
        
        /// <summary>
        /// Log error.
        /// </summary>
        /// <param name="errorDescription">The error description.</param>
        protected override void LogError(string errorDescription)
        {
            // The base LogError is not called, so the error goes only to the errors service, at
            // Error trace level.
            var error = ErrorSourceFactory.CreateErrorSource(errorDescription, this.Location, TraceLevel.Error);
            _errorService.AddError(error);
        }
    }
}
