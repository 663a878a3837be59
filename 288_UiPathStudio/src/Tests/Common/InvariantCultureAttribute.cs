/*
 * Attribute for a test method or class, inherited and allowed once, that hands the invariant
 * culture to its UseCultureAttribute base.
 */
using System.Globalization;

namespace UiPath.Studio.Tests.Common
{
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class InvariantCultureAttribute : UseCultureAttribute
    {
        public InvariantCultureAttribute() : base(CultureInfo.InvariantCulture)
        {
            
        }
    }
}
