/*
 * Turns arbitrary strings into valid C# identifiers. GetValidIdentifier applies multi-character
 * substitutions in order, then rewrites each invalid character. It then adds a "_" prefix when
 * CSharpCodeProvider still rejects the name, as with keywords, and another for reserved
 * identifiers. GetValidDesignPropertyName adds one more prefix for names the project serializer
 * reserves.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AgileObjects.NetStandardPolyfills;
using Microsoft.CodeAnalysis;
using Microsoft.CSharp;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal static class NamingHelper
{
    public const string ReservedWordPrefix = "_";

    /// <summary>
    /// Characters given readable replacements; any other invalid character becomes its hex code.
    /// </summary>
    private static readonly IDictionary<char, string> CharacterSubstitutions = new Dictionary<char, string>
    {
        { '+', "plus_sign" },
        { '-', "minus_sign" },
        { '$', "dl" }
    };

    /// <summary>
    /// Order matters: ":::" runs before "::", so "a:::b" gives "a_sub_b"; with "::" first it would
    /// give "a_sub_:b" and the lone colon would then become hex.
    /// </summary>
    private static readonly (string @from, string to)[] StringSubstitutions =
    {
        (":::", "_sub_" ),
        ("[*]", "_array" ),
        ("::", "_sub_" ),
        (".", "_sub_" )
    };

    // Reserved by the project serializer
    private static readonly string[] ReservedPropertyNames = { "DisplayName" };

    /// <summary>
    /// Compared case-insensitively after the keyword check, so "File" becomes "_File".
    /// </summary>
    private static readonly string[] ReservedIdentifiers = { "file" };

    public static string GetValidDesignPropertyName(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) throw new ArgumentNullException(nameof(value));

        value = GetValidIdentifier(value);

        // For example "displayname" becomes "_displayname".
        return ReservedPropertyNames.Contains(value, StringComparer.OrdinalIgnoreCase)
            ? ReservedWordPrefix + value
            : value;
    }

    public static string GetValidIdentifier(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) throw new ArgumentNullException(nameof(value));

        foreach (var (from, to) in StringSubstitutions)
        {
           value = value.Replace(from, to, StringComparison.InvariantCultureIgnoreCase);
        }
        value = SanitizeInvalidCharacters(value);

        using var codeDomProvider = new CSharpCodeProvider();
        // Letter-only keywords survive sanitizing, so "class" fails this check and becomes
        // "_class".
        if (!codeDomProvider.IsValidIdentifier(value))
        {
            value = ReservedWordPrefix + value;
        }

        return ReservedIdentifiers.Contains(value, StringComparer.OrdinalIgnoreCase)
            ? ReservedWordPrefix + value
            : value;
    }

    ///https://github.com/dotnet/roslyn/blob/0dcc53c56c287c2dfa23f76df55c7f694552013d/src/Compilers/CSharp/Portable/Lowering/SyntheticBoundNodeFactory.cs#L359
    private static string SanitizeInvalidCharacters(string value)
    {
        var isFirst = true;
        var builder = new StringBuilder();
        for (var index = 0; index < value.Length; index++)
        {
            var ch = value[index];
            var uc = char.GetUnicodeCategory(ch);
            switch (uc)
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.TitlecaseLetter:
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.LetterNumber:
                    builder.Append(ch);
                    break;

                case UnicodeCategory.DecimalDigitNumber:
                case UnicodeCategory.ConnectorPunctuation:
                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.SpacingCombiningMark:
                    // Digits and combining marks cannot start an identifier, so "1abc" becomes
                    // "_1abc"; a leading "_" is kept as is, not doubled.
                    if (isFirst && ch != '_')
                    {
                        builder.Append('_');
                    }

                    builder.Append(ch);
                    break;

                default:
                    if (CharacterSubstitutions.TryGetValue(ch, out var substitution))
                    {
                        builder.Append(substitution);
                    }
                    else
                    {
                        // Unmapped characters become their hex code between underscores, so a
                        // space gives "_20_" and "a b" gives "a_20_b".
                        builder.Append(CultureInfo.InvariantCulture, $"_{(short)ch:X}_");
                    }

                    break;
            }

            // Cleared after any character, including substituted ones, so only position zero gets
            // the leading underscore.
            isFirst = false;
        }

        return builder.ToString();
    }
}
