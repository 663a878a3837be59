/*
 * Assembly-level attribute pairing a profile key with the full name of a descriptor type, given as
 * a string.
 */
namespace UiPath.Shared.Activities
{
    using System;
    using System.Reflection;

    /// <summary>
    /// AllowMultiple lets one assembly declare several key and type pairs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class PackageDescriptorAttribute : Attribute
    {
        public PackageDescriptorAttribute(string profileKey, string descriptorTypeFullName)
        {
            this.ProfileKey = profileKey;
            this.DescriptorTypeFullName = descriptorTypeFullName;
        }

        public string ProfileKey { get; }

        public string DescriptorTypeFullName { get; }
    }
}
