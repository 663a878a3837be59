/*
 * Declares marker and key/value attributes for view-model metadata. It also finds an activity's
 * view model type from attributes that pair a type with an editor kind, preferring an exact editor
 * match and falling back to the one declared for all editors.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class KeyValueAttribute : Attribute
    {
        public KeyValueAttribute(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }
}

namespace System.Activities.ViewModels
{
    [AttributeUsage(AttributeTargets.Property)]
    [ExcludeFromCodeCoverage]
    public class NotMappedPropertyAttribute : Attribute
    {
        public NotMappedPropertyAttribute()
        {
        }
    }
}

namespace System.Activities.ViewModels
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ViewModelClassAttribute : Attribute
    {
        public ViewModelClassAttribute(Type viewModelType) : this(viewModelType, EditorType.All)
        {
        }

        public ViewModelClassAttribute(Type viewModelType, EditorType editorType)
        {
            EditorType = editorType;
            ViewModelType = viewModelType;
        }

        public EditorType EditorType { get; private set; }
        public Type ViewModelType { get; private set; }
        /// <summary>
        /// Returning the instance itself as TypeId keeps TypeDescriptor from merging several
        /// ViewModelClassAttribute instances on one class into one.
        /// </summary>
        public override object TypeId => this;

        public static Type FindViewModelType(Type activityType,
            EditorType preference = EditorType.All)
        {
            var attribures = TypeDescriptor.GetAttributes(activityType)
                .OfType<ViewModelClassAttribute>()
                .ToArray();
            // If one attribute matches the preference and one is for All, the exact match wins.
            // With no exact match the All entry is used, and with neither the result is null.
            var desired = attribures.FirstOrDefault(x => x.EditorType == preference)
                          ?? attribures.FirstOrDefault(x => x.EditorType == EditorType.All);

            return desired?.ViewModelType;
        }
    }
}
