/*
 * Kinds of value an asset can hold, from connection strings and text to credentials.
 */
namespace UiPath.Core.Activities
{
    public enum AssetValueType
    {
        DBConnectionString,
        HttpConnectionString,
        Text,
        Bool,
        Integer,
        Credential,
        WindowsCredential,
        KeyValueList
    }
}
