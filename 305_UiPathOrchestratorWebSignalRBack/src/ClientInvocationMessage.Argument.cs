using System.Text.Json;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

internal static partial class ClientInvocationMessage
{
    /// <summary>
    /// Writes the fixed argument object as it is: its bytes are already JSON.
    /// </summary>
    private static void WriteMessageArgument(Utf8JsonWriter writer)
    {
        writer.WriteRawValue(MessageArgument, skipInputValidation: true);
    }
}
