/*
 * Produces telemetry-safe strings. Type names starting with "uipath." or "system." (in any case)
 * pass through unchanged. Any other name becomes an uppercase hex SHA-1 digest of its UTF-8 bytes.
 * Generic suffixes are stripped first, so every form of one generic type reports the same value.
 */
using System;
using System.Text;

namespace UiPath.Studio.App.Desktop.Analytics
{
    public static class AnalyticsHelpers
    {
        public static bool IsUiPathRelatedTypeName(string typeName)
        {
            string typeNameLowerInvariant = typeName.ToLowerInvariant();
            return typeNameLowerInvariant.StartsWith("uipath.") || typeNameLowerInvariant.StartsWith("system.");
        }

        public static string GetPrivacyAwareTypeName(Type t)
        {
            if (t == null)
            {
                return null;
            }

            return GetPrivacyAwareTypeName(t.FullName);
        }

        public static string GetPrivacyAwareTypeName(string typeName)
        {
            // A null or empty name yields an empty string, while the Type overload yields null for
            // a null Type.
            if (string.IsNullOrEmpty(typeName))
            {
                return string.Empty;
            }

            // Cuts at the first backtick, which drops both the arity and any bracketed arguments
            // in FullName: System.Collections.Generic.List`1[[X]] becomes
            // System.Collections.Generic.List.
            int num = typeName.IndexOf('`');
            if (num >= 0)
            {
                typeName = typeName.Substring(0, num);
            }

            if (!IsUiPathRelatedTypeName(typeName))
            {
                return AnonymizeString(typeName);
            }

            return typeName;
        }

        public static string AnonymizeString(string whatToAnonymize)
        {
            using var sha = SHA1Factory.GenerateSha1();
            var bytes = Encoding.UTF8.GetBytes(whatToAnonymize);
            // The 20-byte hash becomes 40 hex characters once BitConverter's dash separators are
            // removed.
            return BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "");
        }

        public static string GetPrivacyAwareValue(object parameter)
        {
            if (parameter is Type t)
            {
                return AnalyticsHelpers.GetPrivacyAwareTypeName(t);
            }

            if (parameter == null)
            {
                return null;
            }

            return parameter.ToString();
        }
    }
}
