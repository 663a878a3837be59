using System.Linq;
using Microsoft.CodeAnalysis.VisualBasic;

namespace System.Activities.ViewModels.Attributes;

/// <summary>
/// Several instances may sit on one property, one per member path.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class IteratorNameAttribute : Attribute
{
    private const string InvalidIdentifier = "Invalid identifier!";

    /// <summary>
    /// Constructs an IteratorNameAttribute object to provide a default name while the Markup TypeConverter iterates a type
    /// </summary>
    /// <param name="defaultName">The default name that is going to be displayed in the Markup</param>
    public IteratorNameAttribute(string defaultName) : this(string.Empty, defaultName)
    {      
    }

    /// <summary>
    /// Constructs an IteratorNameAttribute object to provide a default name while the Markup TypeConverter iterates a type with nested types
    /// </summary>
    /// <param name="memberPath">The propert-dot-type member path. Use "." for 1 level, "" if the attribute is applied directly to the type to get its real name (instead of the default)</param>
    /// <param name="defaultName">The default name that is going to be displayed in the Markup</param>
    public IteratorNameAttribute(string memberPath, string defaultName)
    {
        if (memberPath == null)
        {
            throw new ArgumentNullException(nameof(memberPath));
        }

        if (defaultName == null)
        {
            throw new ArgumentNullException(nameof(defaultName));
        }

        // An empty path refers to the type itself and skips the per-segment check.
        if (memberPath != string.Empty)
        {
            // Every dot-separated segment must be a valid Visual Basic identifier, so "a..b", a
            // leading or trailing dot, or a "." path all throw.
            if (memberPath.Split('.').Any(x => !IsValidIdentifier(x)))
            {
                throw new ArgumentException(InvalidIdentifier, nameof(memberPath));
            }
        }

        if (!IsValidIdentifier(defaultName))
        {
            throw new ArgumentException(InvalidIdentifier, nameof(defaultName));
        }

        MemberPath = memberPath;
        DefaultName = defaultName;
    }

    private static bool IsValidIdentifier(string identifier)
    {
        // Validation uses Visual Basic identifier rules, not C# rules.
        return SyntaxFacts.IsValidIdentifier(identifier);
    }

    public string MemberPath { get; }

    public string DefaultName { get; }
}
