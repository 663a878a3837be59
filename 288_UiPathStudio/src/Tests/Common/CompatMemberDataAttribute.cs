using System;
using System.Reflection;
using Xunit;
using Xunit.Sdk;

namespace UiPath.Studio.Tests.Common
{
    /// <summary>
    /// Provides a flexible formatting helper method signature for <see cref="MemberDataAttribute"/>.
    /// </summary>
    [DataDiscoverer("Xunit.Sdk.MemberDataDiscoverer", "xunit.core")]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class CompatMemberDataAttribute : MemberDataAttributeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompatMemberDataAttribute"/> class.
        /// </summary>
        /// <param name="memberName">The name of the public static member on the test class that will provide the test data</param>
        /// <param name="parameters">The parameters for the member (only supported for method; ignored for everything else)</param>
        public CompatMemberDataAttribute(string memberName, params object[] parameters)
            : base(memberName, parameters)
        {
            // Data rows are not enumerated at discovery time, so each member-data test shows up as
            // a single test case.
            this.DisableDiscoveryEnumeration = true;
        }

        /// <inheritdoc/>
        protected override object[] ConvertDataItem(MethodInfo testMethod, object item)
        {
            // A null item produces a null row.
            if (item == null)
                return null;

            var array = item as object[];

            // A lone value that is not an object array becomes a single-argument row, so the data
            // member can yield plain values.
            if (array == null)
            {
                array = new object[] { item };
            }

            return array;
        }
    }
}
