/*
 * Wraps an IdentityServer ErrorMessage in one property for error display.
 */
using IdentityServer4.Models;

namespace UiPath.IdentityServer.Web.Models
{
    public class ErrorModel
    {
        public ErrorMessage Error { get; set; }
    }
}
