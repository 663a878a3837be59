using System;
using System.ComponentModel;
using System.Resources;

namespace UiPath.Shared
{
    /// <summary>
    /// A description read from the given resource class by key; a missing key shows as the key itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly ResourceManager _resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType) : base(resourceKey)
        {
            _resourceManager = new ResourceManager(resourceType);
        }

        public override string Description => _resourceManager.GetString(DescriptionValue) ?? DescriptionValue;
    }
}
