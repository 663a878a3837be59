using System;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Disposable so that whatever the context holds is released; Exception reports a failure while
    /// the schema was built.
    /// </summary>
    internal interface ISchemaContext : IDisposable
    {
        Schema Schema { get; }

        IndicateElementData IndicateData { get; }

        Exception Exception { get; }

        /// <summary>The kind of detection of the schema (the requested one while it is still detected).</summary>
        DetectionTypeData DetectionTypeData { get; }

        /// <summary>Whether the user confirmed the schema (its detection type) for the copy.</summary>
        bool IsConfirmed { get; }
    }
}
