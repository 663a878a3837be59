/*
 * Plain serializable record for one object-browser entry, holding identifiers, type data,
 * description, a parent link and an optional array of content entries. Tree nodes wrap an instance
 * and read and write its fields directly. Clone gives a field-by-field copy.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Models
{
    [Serializable]
    public class ObjectModel : ICloneable<ObjectModel>, IObjectBase
    {
        public ObjectModel()
        {
        }

        public ObjectModel(string type)
        {
            Type = type;
        }

        public ObjectModel(string reference, string name, string type, string description, string parentRef, string id)
        {
            Id = id;
            Reference = reference;
            Name = name;
            Type = type;
            Description = description;
            ParentRef = parentRef;
        }

        public string Id { get; set; }

        public string Reference { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string TaxonomyType { get; set; }

        public string SelectionName { get; set; }

        public string Description { get; set; }

        public string ParentRef { get; set; }

        public ContentModel[] Contents { get; set; }

        /// <summary>
        /// Copies every string field but not Contents, so the clone's Contents is null. The strings
        /// themselves are shared, which is harmless because strings are immutable.
        /// </summary>
        public ObjectModel Clone()
        {
            return new ObjectModel
            {
                Id = Id,
                Reference = Reference,
                Name = Name,
                Type = Type,
                Description = Description,
                ParentRef = ParentRef,
                TaxonomyType = TaxonomyType,
                SelectionName = SelectionName
            };
        }
    }
}
