/*
 * An HTTP-specific resiliency settings type that adds nothing to the values and defaults it
 * inherits from ResiliencySetting.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Resiliency.Definition;

namespace UiPath.Core.Resiliency.http
{
    [ExcludeFromCodeCoverage]
    public class HttpResiliencySetting : ResiliencySetting
    {
        
    }
}
