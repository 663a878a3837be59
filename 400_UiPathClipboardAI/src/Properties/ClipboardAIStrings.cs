/*
 * Empty public subclass exposing UiPath_ClipboardAI under the Properties namespace.
 */
namespace UiPath.ClipboardAI.Properties;

public class ClipboardAIStrings : UiPath_ClipboardAI
{
}
