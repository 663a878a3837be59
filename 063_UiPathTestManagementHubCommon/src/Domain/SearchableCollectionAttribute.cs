/*
 * Marks a collection property as searchable through a named property of its element type, both
 * given at construction.
 */
namespace UiPath.TestManagementHub.Common.Domain
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SearchableCollectionAttribute : SearchableBaseAttribute
    {
        /// <summary>
        /// The property name is not checked against the element type here.
        /// </summary>
        public SearchableCollectionAttribute(string collectionElementPropertyName, Type collectionElementType)
        {
            CollectionElementPropertyName = collectionElementPropertyName;
            CollectionElementType = collectionElementType;
        }
        
        public string CollectionElementPropertyName { get; }

        public Type CollectionElementType { get; }
    }
}
