/*
 * Marker that makes the filter check the token even without cookies.
 */
using System;

namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ForceAntiForgeryValidationAttribute : Attribute { }
}
