/*
 * Extension methods that format Test Manager test cases and projects as display strings, and
 * convert between the API Project model and the settings TestManagerProject by copying Id, Key and
 * Name. Each one throws ArgumentNullException when the source is null.
 */
using System;
using UiPath.Studio.Plugin.TestManagement.Settings;
using UiPath.Studio.TMHApi.Models;

namespace UiPath.Studio.Plugin.TMH.Utils
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public static class ExtensionMethods
    {
        public static string ToFormattedString(this Testcase source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Example: key ABC-1 and name Login give "ABC-1 Login".
            return $"{source.Key} {source.Name}";
        }

        public static string ToFormattedString(this Project source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Example: name Payments and key PAY give "Payments (PAY)".
            return $"{source.Name} ({source.Key})";
        }

        public static TestManagerProject ToTestManagerProject(this Project source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new TestManagerProject
            {
                Id = source.Id,
                Key = source.Key,
                Name = source.Name
            };
        }

        /// <summary>
        /// Inverse of ToTestManagerProject; a round trip keeps only Id, Key and Name.
        /// </summary>
        public static Project ToProject(this TestManagerProject source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new Project
            {
                Id = source.Id,
                Key = source.Key,
                Name = source.Name
            };
        }
    }
}
