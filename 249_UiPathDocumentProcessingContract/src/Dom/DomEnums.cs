namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// Kind of text a word holds; the same members and values as the OCR contracts' text type.
    /// </summary>
    public enum TextType
    {
        Unknown = 0,
        Text = 1,
        Checkbox = 2,
        Handwriting = 3,
        Barcode = 4,
        QRcode = 5,
        Stamp = 6,
        Logo = 7
    }

    /// <summary>
    /// Layout role of a page section.
    /// </summary>
    public enum SectionType
    {
        Unknown,
        Paragraph,
        PreformattedParagraph,
        Table,
        Header,
        Footer,
        Headline,
        // The names part 313's tokenizer gives its sections: running text is built and rendered as
        // a paragraph, text read as plain text as a preformatted paragraph.
        Flowing = Paragraph,
        PlainText = PreformattedParagraph
    }

    /// <summary>
    /// Layout role of a group of words inside a section; table cells and row ends mark a table's grid.
    /// </summary>
    public enum WordGroupType
    {
        Regular,
        Paragraph,
        Heading,
        Footer,
        TableCell,
        TableCellEnd,
        TableRowEnd
    }
}
