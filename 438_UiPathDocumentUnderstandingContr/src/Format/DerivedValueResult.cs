/*
 * Pairs a field id with the string value derived for it.
 */
namespace UiPath.DocumentUnderstanding.Contracts.Format
{
    public class DerivedValueResult
    {
        public string FieldId { get; set; }

        public string Value { get; set; }
    }
}
