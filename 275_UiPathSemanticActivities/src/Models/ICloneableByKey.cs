/*
 * Copies an item under a new key; T is covariant (out).
 */
namespace UiPath.Semantic.Activities.Models
{
    internal interface ICloneableByKey<out T>
    {
        T CloneByKey(string key);
        string Key { get; }
    }
}
