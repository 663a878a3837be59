/*
 * Holds the semicolon used to split command-line option values that list several paths.
 */
namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public class Constants
    {
        public const char PathSeparator = ';';
    }
}
