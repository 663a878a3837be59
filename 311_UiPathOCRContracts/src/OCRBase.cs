using UiPath.OCR.Contracts.Activities;

namespace UiPath.OCR.Contracts;

/// <summary>
/// Base of the recognition engines whose settings, such as an API key, come from the project's
/// settings (read at design time by the design utilities).
/// </summary>
public abstract class OCRBase : OCRAsyncCodeActivity
{
}
