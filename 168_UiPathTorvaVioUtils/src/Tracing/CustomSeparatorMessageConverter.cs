namespace UiPath.TorvaVio.Utils.Tracing
{
    /// <summary>
    /// Keeps a multi-line trace message on one line while it crosses a line-based stream (a child
    /// process's console): line breaks become a separator on the way in and come back on the way
    /// out.
    /// </summary>
    internal class CustomSeparatorMessageConverter : ICustomSeparatorMessageConverter
    {
        public const string Separator = "[[NL]]";

        public string ConvertInput(string inputMessage)
        {
            return inputMessage?.Replace("\r\n", Separator).Replace("\n", Separator);
        }

        public string ConvertOutput(string outputMessage)
        {
            return outputMessage?.Replace(Separator, System.Environment.NewLine);
        }
    }
}
