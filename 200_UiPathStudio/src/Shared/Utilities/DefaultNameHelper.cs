using System;
using System.Globalization;
using System.Threading.Tasks;

namespace UiPath.Studio.Shared.Utilities
{
    /// <summary>
    /// Finds a free default name for a new item: the base name itself, else the base name joined
    /// by the format to 1, 2, ... until no item has the name.
    /// </summary>
    public static class DefaultNameHelper
    {
        /// <param name="nameExists">Whether an item of the name already exists.</param>
        /// <param name="locationExists">Whether the place the item goes to exists; where it doesn't,
        /// no item can hold the base name, and it is returned unchecked. Null: the place exists.</param>
        /// <param name="format">Joins the base name ({0}) and the number ({1}).</param>
        public static async Task<string> GetDefaultName(
            string defaultNameBase,
            Func<string, Task<bool>> nameExists,
            Func<bool> locationExists = null,
            string format = "{0} {1}")
        {
            if (locationExists != null && !locationExists())
            {
                return defaultNameBase;
            }

            var name = defaultNameBase;
            for (var number = 1; await nameExists(name); number++)
            {
                name = string.Format(CultureInfo.InvariantCulture, format, defaultNameBase, number);
            }

            return name;
        }

        /// <summary>The same search, with a check of the name that answers at once.</summary>
        public static string GetDefaultName(
            string defaultNameBase,
            Func<string, bool> nameExists,
            Func<bool> locationExists = null,
            string format = "{0} {1}")
        {
            return GetDefaultName(defaultNameBase, name => Task.FromResult(nameExists(name)), locationExists, format).GetAwaiter().GetResult();
        }

        /// <summary>The first free version of 1.0.0, 2.0.0, ... (as text).</summary>
        /// <param name="versionExists">Whether an item already has the version.</param>
        public static string GetDefaultVersion(Func<Version, bool> versionExists)
        {
            var version = new Version(1, 0, 0);
            while (versionExists(version))
            {
                version = new Version(version.Major + 1, 0, 0);
            }

            return version.ToString();
        }
    }
}
