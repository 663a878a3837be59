/*
 * Declares generic JSON string serialization and deserialization for any type T.
 */
namespace UiPath.Excel.Activities.Design.Services
{
    internal interface IJsonSerializer
    {
        string Serialize<T>(T obj);
        
        T Deserialize<T>(string input);
    }
}
