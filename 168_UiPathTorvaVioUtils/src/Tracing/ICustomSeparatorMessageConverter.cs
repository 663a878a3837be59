/*
 * Transforms message strings in two directions, input and output.
 */
namespace UiPath.TorvaVio.Utils.Tracing
{
    internal interface ICustomSeparatorMessageConverter
    {
        string ConvertInput(string inputMessage);
        string ConvertOutput(string outputMessage);
    }
}
