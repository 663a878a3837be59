/*
 * Carries a text with its language and format for a derived-parts request.
 */
namespace UiPath.DocumentUnderstanding.Contracts
{
    public class DerivedPartsRequestBody
    {
        public string Text { get; set; }

        public string Language { get; set; }

        public string Format { get; set; }
    }
}
