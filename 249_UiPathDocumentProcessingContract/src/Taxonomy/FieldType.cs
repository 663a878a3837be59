namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    /// <summary>
    /// Value kind of a taxonomy field. Table is pinned to 9, so 8 is unused and Internal is 10.
    /// </summary>
    public enum FieldType
    {
        Text,
        Number,
        Date,
        Name,
        Address,
        Keyword,
        Set,
        Boolean,
        Composite = 8,
        Table = 9,
        Internal,
        TableRow,
        Lines,

        // The same types under the names that part 307 uses.
        Checkbox = Boolean,
        Person = Name
    }
}
