/*
 * Lists three base folders, Root, Debug and Cache, numbered 0 to 2.
 */
namespace UiPath.Semantic.Activities.Attributes
{
    internal enum PersistenceBaseFolder
    {
        Root,
        Debug,
        Cache
    }
}
