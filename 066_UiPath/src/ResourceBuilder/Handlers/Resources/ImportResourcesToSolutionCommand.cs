/*
 * Defines a command carrying a target context, an import context and items to import.
 */
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record ImportResourcesToSolutionCommand(ISolutionContext Context, ISolutionContext ImportSolutionContext, ExportableSolutionItems ResourcesToImport) : ICommand;
