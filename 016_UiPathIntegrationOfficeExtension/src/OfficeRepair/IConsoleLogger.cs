/*
 * Trace sink, with a single method, for the Office repair code.
 */
namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal interface IConsoleLogger
    {
        void Trace( string message );
    }
}
