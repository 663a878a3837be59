/*
 * A Test Manager project identified by id, name and key. Two projects are equal only when all
 * three strings match, using ordinal comparison.
 */
using System;

namespace UiPath.Studio.Plugin.TestManagement.Settings
{
    public sealed class TestManagerProject : IEquatable<TestManagerProject>
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }

        public bool Equals(TestManagerProject other)
        {
            // A null argument is never equal to an instance.
            if (other == null)
            {
                return false;
            }

            return this.Id == other.Id && this.Name == other.Name && this.Key == other.Key;
        }
    }
}
