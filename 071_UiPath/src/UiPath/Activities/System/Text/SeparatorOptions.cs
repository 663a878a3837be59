namespace UiPath.Activities.System.Text
{
    /// <summary>
    /// The separators that the text activities offer by name; Other (split) and UserSpecified
    /// (combine) stand for a separator typed by the user.
    /// </summary>
    public enum SeparatorOptions
    {
        NewLine,
        Space,
        Tab,
        Comma,
        Colon,
        SemiColon,
        EqualsSign,
        Other,
        UserSpecified
    }
}
