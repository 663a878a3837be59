namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Serves the requests that the UI automation integration sends to the program. The registry
/// creates it; it is started through IServiceInitializer and stopped through IDisposable.
/// </summary>
internal interface IUIAIntegrationRequestHandlerService
{
}
