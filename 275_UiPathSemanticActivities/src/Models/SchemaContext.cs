/*
 * Pairs indicate-element data with an optional schema, an optional exception and a confirmed flag;
 * disposing the context disposes the schema.
 */
using System;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaContext : ISchemaContext
{
    public IndicateElementData IndicateData { get; }
    public Schema? Schema { get; }
    public Exception? Exception { get; private set; }
    /// <summary>
    /// Falls back to DetectionTypeData.None when there is no schema.
    /// </summary>
    public DetectionTypeData DetectionTypeData => Schema?.DetectionTypeData ?? DetectionTypeData.None;
    public bool IsConfirmed { get; }

    private SchemaContext(IndicateElementData indicateData, Schema? schema, Exception? exception = null, bool isConfirmed = false)
    {
        this.IndicateData = indicateData;
        this.Schema = schema;
        this.Exception = exception;
        this.IsConfirmed = isConfirmed;
    }

    #region IDisposable

    /// <summary>
    /// The context owns the schema, so disposing it releases the schema's detection data.
    /// </summary>
    public void Dispose()
    {
        this.Schema?.Dispose();
    }

    #endregion

    #region Static factory methods

    /// <summary>
    /// Instances are built only through From, and this overload leaves IsConfirmed false.
    /// </summary>
    public static ISchemaContext From(IndicateElementData indicateData, Schema? schema, Exception? exception = null)
    {
        return new SchemaContext(indicateData, schema, exception);
    }

    public static ISchemaContext From(IndicateElementData indicateData, Schema? schema, bool isConfirmed, Exception? exception = null)
    {
        return new SchemaContext(indicateData, schema, exception, isConfirmed);
    }

    #endregion
}
