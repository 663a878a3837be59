/*
 * Attribute holding key, value and type strings; several may be placed on one class or property.
 */
using System;

namespace UiPath.Shared.Activities
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    internal class MetadataInfoAttribute : Attribute
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Returning the instance keeps each applied copy distinct; the default TypeId is the
        /// attribute type, which lets attribute collections keep only one per type.
        /// </summary>
        public override object TypeId => this;

        public MetadataInfoAttribute()
        {
        }
    }
}
