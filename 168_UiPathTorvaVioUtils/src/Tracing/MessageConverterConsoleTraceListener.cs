/*
 * Console trace listener that runs each written message through the converter before sending it to
 * standard output, or to standard error when useErrorStream is true.
 */
using System.Diagnostics;

namespace UiPath.TorvaVio.Utils.Tracing
{
    internal class MessageConverterConsoleTraceListener : ConsoleTraceListener
    {
        private readonly ICustomSeparatorMessageConverter _messageConverter;

        public MessageConverterConsoleTraceListener(ICustomSeparatorMessageConverter messageConverter,
            bool useErrorStream) : base(useErrorStream)
        {
            _messageConverter = messageConverter;
        }

        /// <summary>
        /// Only the string overloads of Write and WriteLine are overridden, so only those two
        /// convert the text.
        /// </summary>
        public override void WriteLine(string message)
        {
            base.WriteLine(_messageConverter.ConvertInput(message));
        }

        public override void Write(string message)
        {
            base.Write(_messageConverter.ConvertInput(message));
        }
    }
}
