namespace UiPath.Presentations
{
    /// <summary>
    /// A sensitivity-label operation on a presentation; the values are those of the shared label operation that it is
    /// cast to (Apply and Update both add or replace the label).
    /// </summary>
    public enum PptLabelOperation
    {
        Nothing = 0,
        Apply = 1,
        Clear = 2,
        Update = Apply,
    }
}
