/*
 * Builds and splits composite ids joined with "#". Example: Join("a", "b") gives "a#b"; for that
 * value, ExtractParentIdRef returns "a", ExtractPropertyName returns "b", and IsRefChildOf("a#b",
 * "a") is true.
 */
using System.Linq;

namespace System.Activities.ViewModels.Utils;

public static class IdRefHelper
{
    public const string Separator = "#";

    /// <summary>
    /// Joins idRefs
    /// </summary>
    public static string Join(params string[] idRefs)
    {
        return string.Join(Separator, idRefs);
    }
    
    /// <summary>
    /// Extracts parent idRef from a joined one
    /// </summary>
    public static string ExtractParentIdRef(string joinedIdRef)
    {
        // Empty parts are dropped, so "#a#b" still gives "a". A null input gives null, but an
        // input with only separators or an empty string leaves no parts, and indexing [0] then
        // throws.
        return joinedIdRef?.Split(Separator, StringSplitOptions.RemoveEmptyEntries)?[0];
    }
    
    /// <summary>
    /// Extracts property name from a joined one
    /// </summary>
    public static string ExtractPropertyName(string joinedIdRef)
    {
        if (joinedIdRef is null)
        {
            return default;
        }

        var splittedIdRefs = joinedIdRef.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
        // Returns the last non-empty part, so "a#b#" gives "b"; as above, an input with no
        // non-empty parts throws here.
        return splittedIdRefs[^1];
    }

    public static bool IsRefChildOf(string targetIdRef, string parentIdRef)
    {
        // The separator is appended to the parent so "ab#x" is not taken as a child of "a"; a null
        // target gives false.
        return targetIdRef?.StartsWith(parentIdRef + Separator) == true;
    }

    public static string[] Split(string idRef)
    {
        // Unlike the Extract methods, empty parts are kept: "a##b" gives ["a", "", "b"], and null
        // gives an empty array.
        var splits = idRef?.Split(Separator);
        return splits?.ToArray() ?? Array.Empty<string>();
    }
    
    public static bool IsJoinedIdRef(string idRef)
    {
        // A null id gives false.
        return idRef?.Contains(Separator) == true;
    }
}
