/*
 * Mutable string key and value pair whose parameterless constructor lets it be created empty and
 * filled through its setters.
 */
namespace UiPath.Core.Model.Assets
{
    public class CustomKeyValuePair
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public CustomKeyValuePair()
        {
        }

        public CustomKeyValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
