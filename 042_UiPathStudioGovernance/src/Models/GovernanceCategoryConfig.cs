using System;
using System.Reflection;

namespace UiPath.Studio.Governance.Models
{
    /// <summary>
    /// Names the policy category that a category config reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class GovernanceCategoryAttribute : Attribute
    {
        public GovernanceCategoryAttribute(string name) => Name = name;

        public string Name { get; }
    }

    /// <summary>
    /// Base of the settings that one policy category governs.
    /// </summary>
    public abstract class GovernanceCategoryConfig
    {
        public ConfigMetadata Metadata { get; set; }

        /// <summary>
        /// The category named by the type's <see cref="GovernanceCategoryAttribute"/>, else the type's name.
        /// </summary>
        public static string GetCategoryName<T>()
            => typeof(T).GetCustomAttribute<GovernanceCategoryAttribute>()?.Name ?? typeof(T).Name;
    }
}
