using UiPath.ResourceBuilder.Helpers;

namespace UiPath.ResourceBuilder.Extensions;

public static class SolutionContextExtensions
{
    /// <summary>
    /// Never returned; it is the message of the exception raised for an empty key.
    /// </summary>
    private const string InvalidSolutionKeyMessage = "Solution key must be set.";
    private const string SolutionKeyItem = "__solution_key__";

    /// <summary>
    /// Returns the key cached in the context; the first call parses Path as a Guid, or else derives
    /// one from Path through GuidGenerator.From, then stores it. An empty Guid throws, whether
    /// cached or newly computed.
    /// </summary>
    public static Guid GetSolutionKey(this ISolutionContext context)
    {
        if (context.Items.TryGetValue(SolutionKeyItem, out var raw) && raw is Guid existing)
        {
            return ValidSolutionKey(existing);
        }

        var key = ValidSolutionKey(Guid.TryParse(context.Path, out var guid) ? guid : GuidGenerator.From(context.Path));
        context.Items[SolutionKeyItem] = key;
        
        return key;
    }

    private static Guid ValidSolutionKey(Guid key) =>
        key == Guid.Empty ? throw new InvalidOperationException(InvalidSolutionKeyMessage) : key;
}
