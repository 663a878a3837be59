/*
 * Declares the command for importing a project from a source solution into a target solution. It
 * carries both solution contexts, the source and new project keys, the project's bindings, and the
 * source and new solution and project names.
 */
namespace UiPath.ResourceBuilder.Handlers.Projects;

using System;
using System.Text.Json;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Models.Bindings;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

using static UiPath.ResourceBuilder.Handlers.Projects.ImportProjectCommand;

internal record ImportProjectCommand(
    ISolutionContext Context,
    Guid NewProjectKey,
    ISolutionContext SourceImportContext,
    Guid SourceImportProjectKey,
    BindingsMetadata ProjectBindings,
    string SourceImportSolutionName,
    string NewSolutionName,
    string NewProjectName) : ICommand;
