/*
 * Key-value pair attached to a field's metadata. Neither value is checked, so either may be null.
 */
namespace UiPath.TorvaVio.Data.Taxonomy
{
    public class MetadataEntry
    {
        public readonly string Key;

        public readonly string Value;

        public MetadataEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
