namespace UiPath.Core.Activities.DateModifications
{
    /// <summary>The predefined date formats of Modify Date.</summary>
    public enum DateFormat { ShortDate, LongDate, ShortDateTime, LongDateTime, Iso8601, Custom }
}
