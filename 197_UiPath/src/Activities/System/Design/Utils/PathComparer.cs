/*
 * Compares file paths treating forward and back slashes alike and ignoring case, with a URI
 * comparison as a second chance. Equals handles a null left side and delegates to IsPathEqual,
 * which normalizes separators through EnforcePrimaryDirectorySeparator.
 */
namespace UiPath.Activities.System.Design.Utils
{
    using global::System;
    using global::System.IO;

    public static class PathComparer
    {
        public static bool Equals(string x, string y)
        {
            if (x == null)
            {
                return y == null;
            }

            return x.IsPathEqual(y);
        }

        public static bool IsPathEqual(this String basePath, String toCheck)
        {
            try
            {
                if (basePath == null && toCheck == null)
                {
                    return true;
                }

                if (basePath == null || toCheck == null)
                {
                    return false;
                }

                // On Windows, for example, "C:/Flows/Main.xaml" and "c:\flows\main.xaml" are equal
                // once separators are unified.
                if (basePath.EnforcePrimaryDirectorySeparator().Equals(
                        toCheck.EnforcePrimaryDirectorySeparator(),
                        StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // This is only reached when the text differs. A relative path makes the Uri
                // constructor throw, which lands in the catch and yields false.
                Uri baseUri = new Uri(basePath);
                Uri pathUri = new Uri(toCheck);
                // Components are compared unescaped, so percent-encoded and literal characters
                // count as equal.
                return Uri.Compare(baseUri, pathUri, UriComponents.SchemeAndServer
                                                     | UriComponents.UserInfo | UriComponents.Path | UriComponents.Query | UriComponents.Fragment,
                                       UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static string EnforcePrimaryDirectorySeparator(this string filePath)
        {
            // A null path stays null.
            return filePath?.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }
    }
}
