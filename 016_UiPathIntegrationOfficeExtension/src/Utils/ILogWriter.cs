/*
 * Trace-only log sink; the executor and VSTO check write progress and errors to it.
 */
namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal interface ILogWriter
    {
        void Trace( string text );
    }
}
