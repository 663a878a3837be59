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
    }
}
