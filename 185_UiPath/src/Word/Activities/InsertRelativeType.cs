namespace UiPath.Word.Activities
{
    /// <summary>What an insert is placed relative to: nothing (a file boundary), found text or a bookmark.</summary>
    public enum InsertRelativeType
    {
        None,
        Text,
        Bookmark
    }
}
