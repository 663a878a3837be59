/*
 * Defines the OAuth scope strings as constants and lists them by reflecting over the class's own
 * const fields. Each scope can optionally be followed by its Read and Write variants, and the
 * Forbidden value can optionally be included.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.TestManagementHub.Common.Security;

/// <remarks>
/// WARNING: Using scope names that are not defined here (Typos etc.) will lead to validation exceptions
/// and responses of e.g. "client id not found" to the client.
/// </remarks>
public static class OAuthScopeNames
{
    public const string Users = "TM.Users";

    public const string CustomFieldValues = "TM.CustomFieldValues";

    public const string CustomFieldDefinitions = "TM.CustomFieldDefinitions";

    public const string Projects = "TM.Projects";

    public const string Requirements = "TM.Requirements";

    public const string Defects = "TM.Defects";

    public const string TestCases = "TM.TestCases";

    public const string TestSets = "TM.TestSets";

    public const string TestExecutions = "TM.TestExecutions";

    public const string Attachments = "TM.Attachments";

    public const string Maintenance = "TM.Maintenance";

    public const string Administration = "TM.Administration";

    public const string ObjectLabels = "TM.ObjectLabels";

    public const string Forbidden = "Forbidden";

    public static IEnumerable<string> GetAllScopes(bool includeModifiers, bool includeForbidden = false)
    {
        // IsLiteral combined with not IsInitOnly selects const fields only, so static readonly
        // fields are not listed.
        IEnumerable<FieldInfo> fields = typeof(OAuthScopeNames)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly);

        foreach (FieldInfo field in fields)
        {
            // The field's name is compared against the Forbidden value; the skip works because
            // that field's name and value are the same string.
            if (!includeForbidden && field.Name == Forbidden)
                continue;

            yield return field.GetRawConstantValue()?.ToString();

            if (includeModifiers)
            {
                // For Users this yields TM.Users, then TM.Users followed by a dot and the Read
                // modifier, then the same followed by the Write modifier.
                yield return $"{field.GetRawConstantValue()?.ToString()}.{OAuthScopeModifiers.Read}";
                yield return $"{field.GetRawConstantValue()?.ToString()}.{OAuthScopeModifiers.Write}";
            }
        }
    }
}
