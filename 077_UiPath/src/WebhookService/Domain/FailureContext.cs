/*
 * Describes a failed webhook operation as a message plus its source stage. Because the setters are
 * private init, instances come only from the two factory methods.
 */
namespace WebhookService.Domain;

public class FailureContext
{
    public string Message { get; private init; }
    public FailureSource Source { get; private init; }

    public static FailureContext OnValidation(string message)
    {
        return new FailureContext
        {
            Message = message,
            Source = FailureSource.Validation
        };
    }

    public static FailureContext OnProcessing(string message)
    {
        return new FailureContext
        {
            Message = message,
            Source = FailureSource.Processing
        };
    }
}
