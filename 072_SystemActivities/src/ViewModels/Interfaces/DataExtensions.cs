/*
 * Records and extension methods that describe typed data tables. The extension methods store
 * metadata on a DataColumn by writing into its ExtendedProperties under the constant keys declared
 * in TypedDataTableOptions. Each method returns the same column instance, so calls can be chained,
 * for example column.WithNameKey("A").WithDescriptionKey("B"). TypedDataTableOptions groups the
 * column lists, nested extensions, resource manager names and a DataTableBundle that go with one
 * table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Interfaces;

[ExcludeFromCodeCoverage]
public record NestedRowExtension
{
    public string ParentColumnName { get; init; }
    public DataColumn Extension { get; init; }
}

[ExcludeFromCodeCoverage]
public record DataTableBundle
{
    public string BundleName { get; init; }
    public string DataTableName { get; init; }
    public string DataRowName { get; init; }
}

[ExcludeFromCodeCoverage]
public record TypedDataTableOptions
{
    /// <summary>
    /// These strings are the literal ExtendedProperties keys written by DataColumnExtensions, so
    /// changing a value here changes the key stored on every column that later calls those methods.
    /// </summary>
    public const string NameKey = "NameKey";
    public const string NonLocalizableName = "Name";
    public const string DescriptionKey = "DescriptionKey";
    public const string NonLocalizableDescription = "Description";
    public const string NestedNameKey = "NestedNameKey";
    public const string NestedNonLocalizableName = "NestedName";
    public const string NonLocalizableCategory = "Category";

    public IReadOnlyList<DataColumn> Columns { get; init; }
    public IReadOnlyList<DataColumn> RowExtensionProperties { get; init; }
    public IReadOnlyList<NestedRowExtension> NestedRowExtensionProperties { get; init; }
    public string ResourceManagerName { get; init; }
    public string ResourceManagerAssemblyName { get; init; }
    public DataTableBundle Bundle { get; init; }
}

[ExcludeFromCodeCoverage]
public static class DataColumnExtensions
{
    /// <summary>
    /// The ExtendedProperties indexer replaces any value already stored under the key, so calling
    /// this twice on one column keeps only the second key.
    /// </summary>
    public static DataColumn WithNameKey(this DataColumn column, string key)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.NameKey] = key;
        return column;
    }

    public static DataColumn WithNonLocalizableName(this DataColumn column, string name)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.NonLocalizableName] = name;
        return column;
    }

    public static DataColumn WithDescriptionKey(this DataColumn column, string key)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.DescriptionKey] = key;
        return column;
    }

    public static DataColumn WithNonLocalizableDescription(this DataColumn column, string name)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.NonLocalizableDescription] = name;
        return column;
    }

    public static DataColumn WithNestedNameKey(this DataColumn column, string key)
    {
        column.ExtendedProperties[TypedDataTableOptions.NestedNameKey] = key;
        return column;
    }

    public static DataColumn WithNestedNonLocalizableName(this DataColumn column, string name)
    {
        column.ExtendedProperties[TypedDataTableOptions.NestedNonLocalizableName] = name;
        return column;
    }
    
    public static DataColumn WithNonLocalizableCategory(this DataColumn column, string category)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.NonLocalizableCategory] = category;
        return column;
    }

    /// <summary>
    /// Writes the same Category key as WithNonLocalizableCategory, so whichever call runs last
    /// wins; for example, WithNonLocalizableCategory("X").WithSimplifiedCategory() leaves
    /// "Simplified".
    /// </summary>
    public static DataColumn WithSimplifiedCategory(this DataColumn column)
    {
        if (column == null) throw new ArgumentNullException(nameof(column));

        column.ExtendedProperties[TypedDataTableOptions.NonLocalizableCategory] = "Simplified";
        return column;
    }
}
