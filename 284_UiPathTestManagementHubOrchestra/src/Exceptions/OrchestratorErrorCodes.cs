/*
 * Numeric error codes fixed explicitly, so casting to int yields exactly these values.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Exceptions;

public enum OrchestratorErrorCodes
{
    InvalidArgument = 1009,
    ActionNotAllowedInClassicFolder = 2838
}
