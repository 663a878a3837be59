/*
 * Maps a field's type name, format and name to a CLR type, trying the type name resolver first and
 * then a fixed table of schema-style type names.
 */
using System;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.Platform.ResourceHandling;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal static class FieldTypeHelper
{
    /// <summary>
    /// A field name containing this marker denotes an array field.
    /// </summary>
    private const string FieldArrayMarker = "[*]";
    private const string FileTypeName = "FILE";

    internal static bool IsArrayType(string name)
    {
        return name.Contains(FieldArrayMarker);
    }

    public static Type GetClrType(string name, string typeStr, string? format, bool makeValueTypesNullable, ITypeNameResolver typeNameResolver)
    {
        // A resolver match is returned as is, with no array or nullable wrapping.
        if (typeNameResolver.TryFindType(typeStr, null, out var typeFromString))
        {
            return typeFromString;
        }

        format = format?.ToUpperInvariant();
        // Type and format compare case-insensitively. An unknown format takes the default branch,
        // and an unknown type maps to object.
        var type = typeStr.ToUpperInvariant() switch
        {
            "STRING" => format switch
            {
                "DATE" => typeof(DateTimeOffset),
                "DATE-TIME" => typeof(DateTimeOffset),
                _ => typeof(string),
            },
            "INTEGER" => format switch
            {
                "INT32" => typeof(int),
                "INT64" => typeof(long),
                _ => typeof(int),
            },
            "NUMBER" => format switch
            {
                "FLOAT" => typeof(float),
                "DOUBLE" => typeof(double),
                _ => typeof(float),
            },
            "DOUBLE" => typeof(double),
            "BOOLEAN" => typeof(bool),
            var typeName when typeName is FileTypeName => typeof(IResource),
            "OCTET-STREAM" => typeof(IResource),
            _ => typeof(object),
        };

        // Array wrapping comes first. An INTEGER/INT64 field named items[*] becomes long[], not
        // long?[], while the same non-array output becomes long?.
        if (IsArrayType(name)) return type.MakeArrayType();
        if (makeValueTypesNullable && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            return typeof(Nullable<>).MakeGenericType(type);
        return type;
    }
}
