/*
 * Serializes custom data to JSON through a new LedgerSerializer that has no logger. A failure
 * therefore returns an empty string and is not logged.
 */
namespace UiPath.Platform.Ledger.Common
{
    public static class LedgerConvert
    {
        public static string Serialize(object customDataObject, Newtonsoft.Json.JsonSerializerSettings? options = default)
        {
            return new LedgerSerializer().Serialize(customDataObject, options);
        }
    }
}
