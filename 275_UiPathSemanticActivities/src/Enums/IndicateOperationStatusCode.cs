namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The outcome of an indicate operation (a source or destination picked by the user and the paste run on it).
/// </summary>
internal enum IndicateOperationStatusCode
{
    Success,
    Canceled,
    OperationCancelled,
    Error,
    UnexpectedError,
    ExecutionFailure,
    InvalidState,
    InvalidCommand,
    InvalidElement,
    InvalidActiveWindow,
    UnsupportedApplication,
    NoPrerequisites,
    NoPossibleMappings,
    ConsumptionLimitReached,
    ErrorDetectionFailedException,
    ErrorMatchingFailedException,
    ErrorApplicationValidationFailedException
}
