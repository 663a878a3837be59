/*
 * Fluent extensions that fill argument objects with a sample file list, working directory or
 * login, each returning the same object so calls can be chained.
 */
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public static class ExampleDataExtensions
    {
        public static T WithExampleFiles<T>(this T argument)
            where T : IFilesArgument
        {
            argument.Files = new[] { "a.txt", "b.txt" };
            return argument;
        }

        public static T WithExampleWorkingDirectory<T>(this T argument)
            where T : IWorkingDirectoryArgument
        {
            argument.WorkingDirectory = "c:\\example";
            return argument;
        }

        public static T WithExampleLogin<T>(this T arguments)
            where T : ILoginArguments
        {
            arguments.UserName = Resources.ExampleUser;
            // The sample login sets no password and turns on the flag that asks for it from
            // standard input instead.
            arguments.PasswordStdin = true;

            return arguments;
        }
    }
}
