namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// Where a page's words came from: recognized on images, or read from a words or document
    /// model JSON that already holds them.
    /// </summary>
    public enum ProcessingSource
    {
        Images,
        Image = Images,
        BasicTextJson,
        DocumentModelJson,
        // Where part 313's tokenizer took the text from: nowhere yet, a PDF's text layer, plain
        // text, or OCR.
        None,
        Pdf,
        PdfText = Pdf,
        PlainText,
        Ocr,
        OCR = Ocr,
        TextLayer = Pdf,
        DigitalText = Pdf,
        Unknown = None
    }
}
